/*
 * Sends three game events to Flurry. Each public method passes an event name, the zero-based level
 * number and an optional value to LogEvent, which sends nothing when flurry_key is empty.
 */
using System.Collections.Generic;

// Analytics events, sent to Flurry when its key is set.
public static class ApplicationStatistics
{
	public static void ClickBuyContinue(int levelLocationNumber)
	{
		LogEvent("ClickBuyContinue", levelLocationNumber, null);
	}

	public static void BoughtContinue(string where, int levelLocationNumber)
	{
		LogEvent("BoughtContinue", levelLocationNumber, where);
	}

	public static void RestartLevel(string result, int levelLocationNumber)
	{
		LogEvent("RestartLevel", levelLocationNumber, result);
	}

	private static void LogEvent(string name, int levelLocationNumber, string value)
	{
		if (string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
			return;
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// The level goes out one-based, so levelLocationNumber 0 is sent as "1".
		parameters.Add("level", (levelLocationNumber + 1).ToString());
		if (value != null)
			parameters.Add("value", value);
		FlurryBinding.LogEvent(name, parameters);
	}
}
