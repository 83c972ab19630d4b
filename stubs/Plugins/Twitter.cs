// Stands in for Prime31's Twitter plugin (TwitterAndroid, TwitterManager). Signed in when the
// SocialAccount file has "twitter"; tweets and follows are recorded; answers come on a later frame.
#pragma warning disable 67 // tweetSheetCompletedEvent: no tweet sheet here
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;
	public static event Action<bool> tweetSheetCompletedEvent; // no tweet sheet here: never raised

	internal static void LoginAnswer(string user) => Host.Later(() =>
	{
		if (user != null)
			loginSucceededEvent?.Invoke(user);
		else
			loginFailedEvent?.Invoke("no Twitter account on this device");
	});

	internal static void RequestAnswer(object response, string error) => Host.Later(() =>
	{
		if (error == null)
			requestDidFinishEvent?.Invoke(response);
		else
			requestDidFailEvent?.Invoke(error);
	});
}

public static class TwitterAndroid
{
	public static List<string> tweets = new List<string>();
	public static List<string> follows = new List<string>(); // user ids followed

	static string user => SocialAccount.Load()?.twitter;

	public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme) { } // nothing to set up

	public static bool isLoggedIn() => user != null;

	public static void showLoginDialog(bool useExternalBrowser) => TwitterManager.LoginAnswer(user);

	public static void postStatusUpdate(string status, byte[] image) => Request(tweets, status, status);

	// The one request the game makes: follow parameters["user_id"].
	public static void performRequest(string methodType, string path, Dictionary<string, string> parameters) =>
		Request(follows, parameters["user_id"], path);

	// Signed in: records the item and answers the response; otherwise fails.
	static void Request(List<string> into, string item, object response)
	{
		bool signedIn = isLoggedIn();
		if (signedIn)
			into.Add(item);
		TwitterManager.RequestAnswer(response, signedIn ? null : "not logged in");
	}
}
