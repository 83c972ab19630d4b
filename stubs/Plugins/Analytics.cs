// Stands in for the Flurry wrapper (FlurryBinding) and the Google Analytics wrapper (GoogleAnalytics):
// each call is logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryBinding
{
	public static void StartSession(string apiKey) => Debug.Log("Flurry: StartSession " + apiKey);
	public static void EndSession() => Debug.Log("Flurry: EndSession");
	public static void LogEvent(string eventName, Dictionary<string, string> parameters) =>
		Debug.Log("Flurry: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
}

public static class GoogleAnalytics
{
	public static void StartSession() => Debug.Log("GoogleAnalytics: StartSession");
	public static void StopSession() => Debug.Log("GoogleAnalytics: StopSession");
}
