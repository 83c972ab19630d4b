// Stands in for the Vungle plugin and Unity Ads (UnityEngine.Advertisements.Advertisement): an advert is
// ready whenever the network is reachable and plays to its end at once.
using System;
using UnityEngine;

public static class Vungle
{
	public static event Action onAdFinishedEvent;

	public static bool isAdvertAvailable() => Host.reachability != NetworkReachability.NotReachable;

	public static void playAd()
	{
		onAdFinishedEvent?.Invoke();
	}
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isSupported => true;
		public static bool isInitialized => true;
		public static bool IsReady() => Host.reachability != NetworkReachability.NotReachable;
	}
}
