using System;

public static class AMAlerts
{
	// Opens a native alert; onButton gets the pressed button's index. Returns what was shown, for the log.
	public static string Show(string caption, string text, string[] buttons, Action<int> onButton)
	{
		EtceteraAndroid.showAlert(caption, text, buttons, onButton);
		return "Alert: " + caption + " [" + string.Join(" | ", buttons) + "]";
	}
}
