// Stands in for Prime31's Etcetera plugin (EtceteraAndroid): local notifications kept by id, and a
// native alert that waits until the host presses one of its buttons.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public static Dictionary<int, string> notifications = new Dictionary<int, string>(); // id -> text
	public static string pendingAlert; // title of the open alert, null when none
	static Action<int> alertAnswer;
	static int lastId;

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		notifications[++lastId] = subtitle;
		return lastId;
	}

	public static void cancelNotification(int notificationId) => notifications.Remove(notificationId);

	public static void cancelAllNotifications() => notifications.Clear();

	public static void showAlert(string title, string message, string[] buttons, Action<int> onButton)
	{
		pendingAlert = title;
		alertAnswer = onButton;
	}

	// Host side: the user presses button `index` of the open alert.
	public static void PressAlertButton(int index)
	{
		var answer = alertAnswer;
		pendingAlert = null;
		alertAnswer = null;
		answer?.Invoke(index);
	}
}
