// Stands in for Prime31's Facebook plugin (Facebook, FacebookAndroid, FacebookManager and its result classes).
// The one local account comes from a JSON file (SocialAccount); graph requests answer from it on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Prime31;
using UnityEngine;

// The device's signed-in social account, shared with the Twitter stand-in. File shape:
// {"id":"100001","name":"Ann","friends":[{"id":"100002","name":"Bob"}],"likes":["<page id>"],
//  "permissions":["publish_actions","user_friends","user_likes"],"twitter":"ann"}
public class SocialAccount
{
	public static string path; // overrides env var SOCIAL_ACCOUNT
	public string id, name, twitter;
	public List<FacebookFriend> friends = new List<FacebookFriend>();
	public List<string> likes = new List<string>();
	public List<string> permissions = new List<string>();

	// The account in the file, or null when there is no file.
	internal static SocialAccount Load()
	{
		var p = path ?? Environment.GetEnvironmentVariable("SOCIAL_ACCOUNT");
		return p != null && File.Exists(p) ? JsonConvert.DeserializeObject<SocialAccount>(File.ReadAllText(p)) : null;
	}
}

public class FacebookMeResult
{
	public string id;
	public string name;
}

public class FacebookFriend
{
	public string id;
	public string name;
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data;
}

public enum FacebookSessionDefaultAudience { Everyone }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;

	internal static void Raise(Action<P31Error> failed, string error, Action succeeded)
	{
		Host.Later(() =>
		{
			if (error != null)
				failed(new P31Error(error));
			else
				succeeded();
		});
	}

	internal static void LoginAnswer(string error) =>
		Raise(e => loginFailedEvent?.Invoke(e), error, () => sessionOpenedEvent?.Invoke());
	internal static void ReauthorizationAnswer(string error) =>
		Raise(e => reauthorizationFailedEvent?.Invoke(e), error, () => reauthorizationSucceededEvent?.Invoke());
	internal static void DialogAnswer(string error, string url) =>
		Raise(e => dialogFailedEvent?.Invoke(e), error, () => dialogCompletedWithUrlEvent?.Invoke(url));
}

public static class FacebookAndroid
{
	static bool loggedOut;
	static int requestCount;

	// The signed-in account: the file's, unless logged out.
	internal static SocialAccount account => loggedOut ? null : SocialAccount.Load();

	// Reopens the session cached on the device (the account file's).
	public static void init(bool printKeyHash) => loggedOut = false;

	public static void login()
	{
		loggedOut = SocialAccount.Load() == null;
		FacebookManager.LoginAnswer(loggedOut ? "no account on this device" : null);
	}

	public static void logout() => loggedOut = true;

	public static List<object> getSessionPermissions()
	{
		var a = account;
		return a == null ? new List<object>() : new List<object>(a.permissions);
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		var a = account;
		var missing = a == null ? permissions : permissions.Except(a.permissions).ToArray();
		// No prompt is shown: only permissions already listed in the account file count as
		// granted, where the real plugin asks the user for any that are missing.
		FacebookManager.ReauthorizationAnswer(missing.Length > 0 ? "not granted: " + string.Join(",", missing) : null);
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		var a = account;
		if (a == null)
			FacebookManager.DialogAnswer("dialog " + dialogType + " failed: not signed in", null);
		else
			FacebookManager.DialogAnswer(null, "fbconnect://success?request=" + ++requestCount
				+ string.Concat(a.friends.Select((f, i) => "&to[" + i + "]=" + f.id)));
	}
}

public class Facebook
{
	const string LikesPath = "v2.2/me/likes/";
	public static Facebook instance { get; } = new Facebook();
	public static List<Dictionary<string, object>> posts = new List<Dictionary<string, object>>();
	public bool useSessionBabysitter = true;

	public void graphRequest(string path, Action<string, object> completionHandler) =>
		graphRequest(path, HTTPVerb.GET, null, completionHandler);

	public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler) =>
		graphRequest(path, verb, null, completionHandler);

	/// <summary>
	/// Only the paths matched below are answered, all from the account file, and a feed post is
	/// only added to posts; the real plugin sends every request to Facebook's Graph API.
	/// </summary>
	public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		string error = null;
		object answer = null;
		var a = FacebookAndroid.account;
		if (Host.reachability == NetworkReachability.NotReachable)
			error = "The Internet connection appears to be offline.";
		else if (a == null)
			error = "An active access token must be used to query information about the current user.";
		else if (path == "v2.2/me?fields=id,name")
			answer = new { a.id, a.name };
		else if (path == "v2.2/me/friends")
			answer = new { data = a.friends };
		else if (path.StartsWith(LikesPath))
		{
			var page = path.Substring(LikesPath.Length);
			answer = new { data = a.likes.Contains(page) ? new[] { new { id = page } } : new object[0] };
		}
		else if (path == "v2.2/me/feed")
		{
			posts.Add(parameters);
			answer = new { id = a.id + "_" + posts.Count };
		}
		else
			error = "Unknown path components: /" + path;
		var result = error == null ? Json.decode(JsonConvert.SerializeObject(answer)) : null;
		Host.Later(() => completionHandler(error, result));
	}
}
