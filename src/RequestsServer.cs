/*
 * Connects the game to Facebook, Twitter, a score server and analytics as a singleton component.
 * Login fetches the player's profile, then CheckPermissions loads friends, sends any pending wall
 * post or like check, and requests scores, whose server reply fills each friend's score grid in
 * _userDatas. State goes from OFFLINE to CONNECTING to ONLINE, and each change, as well as each
 * parsed reply, fires onChangeState. The first entry in _userDatas is treated as the player.
 * Pausing or quitting ends analytics sessions and schedules local reminders whose ids persist in
 * PlayerPrefs so that resuming can cancel them.
 */
using UnityEngine;
using System.Collections;
using System;
using Prime31;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

public class RequestsServer : Singleton<RequestsServer> {
	/// <summary>
	/// Body of the score request, serialized to JSON: the player's id, the friend ids, and the
	/// player's own scores keyed as location-level strings.
	/// </summary>
	private class RequestData
	{
		public long fbid;
		public List<long> friends;
		public Dictionary<string, int> scores;
	}

	/// <summary>
	/// Body of the invite report: the player's id and the recipient ids taken from the request
	/// dialog.
	/// </summary>
	private class RequestInviteData
	{
		public long fbid;
		public List<long> invites;
	}

	private string url = "http://api.game-server.example/pvz.php";
	public Texture2D defaultAvatar;
	
	/// <summary>
	/// Allows only one score request in flight; the response callback clears it whether or not the
	/// request failed.
	/// </summary>
	private bool _isGetting = false;
	/// <summary>
	/// Keyed by Facebook id. The code relies on the player's entry, added by Login before
	/// CheckPermissions adds friends, being enumerated first; Logout replaces the whole dictionary
	/// rather than removing entries.
	/// </summary>
	private Dictionary<long, UserData> _userDatas = new Dictionary<long, UserData>();
	
	/// <summary>
	/// Login returns at once here unless state is OFFLINE.
	/// </summary>
	public void Start() {
		StartSessions();
		Login();
	}
	
	/// <summary>
	/// Calls made while a request is pending are dropped, not queued.
	/// </summary>
	private void GetScores(long meId, List<long> friendIds)
	{
		if(_isGetting)
			return;
		_isGetting = true;
		
		Dictionary<string, int> scores = new Dictionary<string, int>();
		
		// Walks the same 3 by 30 grid that ParseScores fills; keys are two-digit location, a dash,
		// then two-digit level, so location 1 level 7 becomes "01-07". Zero scores are not sent.
		for(int i = 0; i < 3; i++)
			for(int j = 0; j < 30; j++) {
				int score = APvDZ_Progress.GetLevelPoints(i, j);
				if(score > 0)
					scores.Add(i.ToString("00") + "-" + j.ToString("00"), score);
			}
		
		var request = new RequestData() {
			fbid = meId,
			friends = friendIds,
			scores = scores
		};
		
		var form = new WWWForm();
		var postData = Json.encode(request);
		
		form.AddField("cmd", postData, Encoding.UTF8);
		
		var w = new WWW(url, form);

		// On error nothing is parsed, but the guard is still released so a later call can retry.
		StartCoroutine(
			WaitForRequest(w,
			               www => {
								if(string.IsNullOrEmpty(www.error)) {
									ParseResponse(www.text);
								}
								_isGetting = false;
			               }
			)
		);
	}
	
	/// <summary>
	/// The reply goes through ParseResponse, whose "invited" count is passed to
	/// Upgrade.UnSpendLife. There is no in-flight guard here, unlike GetScores.
	/// </summary>
	private void InviteFriends(long meId, List<long> friends)
	{
		var request = new RequestInviteData() {
			fbid = meId,
			invites = friends
		};
		
		var form = new WWWForm();
		var postData = Json.encode(request);
		
		form.AddField("cmd", postData, Encoding.UTF8);
		
		var w = new WWW(url, form);

		StartCoroutine(
			WaitForRequest(w,
			               www => {
								if(string.IsNullOrEmpty(www.error)) {
									ParseResponse(www.text);
								}
			               }
			)
		);
	}
	
	IEnumerator WaitForRequest(WWW www, Action<WWW> callback)
	{
		yield return www;
		
		callback(www);
	}
	
	/// <summary>
	/// Expects a JSON object with an optional "friends" map of id to score map and an optional
	/// "invited" count. Friends not already in _userDatas are ignored. onChangeState fires even
	/// when the text is not a JSON object.
	/// </summary>
	private void ParseResponse(string data) {
		var result = Json.decode(data) as Dictionary<string, object>;
		if(result != null) {
			if(result.ContainsKey("friends")) {
				var scoresDictionary = result["friends"] as Dictionary<string, object>;
				if(scoresDictionary != null) {
					foreach(var friend in scoresDictionary) {
						// A non-numeric key throws here and stops the remaining parse.
						var friendId = long.Parse(friend.Key);
						var scores = ParseScores(friend.Value as Dictionary<string, object>);
						if(scores != null && _userDatas.ContainsKey(friendId))
							_userDatas[friendId].scores = scores;
					}
				}
			}
			if(result.ContainsKey("invited")) {
				// The boxed number must be a long; unboxing it straight to int would throw, so it
				// is unboxed first and then narrowed.
				var count = (int)(long)result["invited"];
				Upgrade.UnSpendLife(count, false);
			}
		}
		CallCallback();
	}
	
	/// <summary>
	/// Turns keys like "02-15" into grid cells. Entries with a malformed key, a non-long value or
	/// an index outside 3 by 30 are skipped and leave 0; a null map yields a zero-filled grid,
	/// never null.
	/// </summary>
	private int[,] ParseScores(Dictionary<string, object> scoresDictionary) {
		var scores = new int[3, 30];
		if(scoresDictionary != null) {
			foreach(var item in scoresDictionary) {
				var keys = item.Key.Split(new char[] {'-'});
				int i, j;
				if(keys.Length == 2 && int.TryParse(keys[0], out i) && int.TryParse(keys[1], out j) && item.Value is long
				   && i >= 0 && i < scores.GetLength(0) && j >= 0 && j < scores.GetLength(1))
					scores[i, j] = (int)(long)item.Value;
			}
		}
		return scores;
	}
	
	/// <summary>
	/// In GetScores place is a 1-based rank; in GetPlaces it holds a flat level index.
	/// </summary>
	public class ScoreItem {
		public int place;
		public string name;
		public int score;
		public Texture avatar;
	}
	
	/// <summary>
	/// Skips the first entry, which is the player. For each friend it scans the flat index k from
	/// 89 down and reports the highest k with a positive score; k maps to location k / 30 and level
	/// k % 30, so k 45 is location 1, level 15. Friends with no positive score are left out.
	/// </summary>
	public ScoreItem[] GetPlaces()
	{
		int i = 0;
		var list = new List<ScoreItem>();
		foreach(var userData in _userDatas) {
			var item = userData.Value;
			if(i++ == 0)
				continue;
			for(int k = 3*30-1; k >= 0; k--) {
				if(item.scores != null && item.scores[k / 30, k % 30] > 0) {
					list.Add(new ScoreItem() { place = k, name = item.name, avatar = item.avatar });
					break;
				}
			}
		}
		return list.ToArray();
	}
	
	/// <summary>
	/// The player's score comes from local progress and friends' from their parsed grids. Friends
	/// with no points are dropped while the player always stays. A negative location yields no
	/// rows.
	/// </summary>
	public ScoreItem[] GetScores(int locationNumber, int levelNumber) {
		var list = new List<ScoreItem>();
		if(locationNumber >= 0) {
			int i = 0;
			foreach(var userData in _userDatas) {
				var item = userData.Value;
				var score = (i++ == 0 ? APvDZ_Progress.GetLevelPoints(locationNumber, levelNumber) : (item.scores == null ? 0 : item.scores[locationNumber, levelNumber]));
				// i was already incremented, so i == 1 marks the player's entry.
				if(score > 0 || i == 1)
					list.Add(new ScoreItem() { name = item.name, score = score, avatar = item.avatar });
			}
		}
		
		list = list.OrderByDescending(x => x.score).ToList();
		for(int i = 0; i < list.Count; i++)
			list[i].place = i + 1;
		
		int intMe = -1;
		// The player's row is matched by avatar reference, which works because every user gets its
		// own instantiated texture.
		for(int i = 0; i < list.Count; i++)
			if(list[i].avatar == GetPlayerAvatar()) {
				intMe = i;
				break;
			}
		// Keeps the player within the first four rows by removing rows from index 2 up to just
		// before the player. Example: player at index 6 gives a delta of 3, so indexes 2 to 4 go
		// and the player moves to index 3.
		var intDelta = intMe - 3;
		if(intMe > 0 && intDelta > 0)
			list.RemoveRange(2, intDelta);
		
		// Slots past the filled rows stay null, so callers must handle null entries.
		var result = new ScoreItem[5];
		for(int i = 0; i < 4 && i < list.Count; i++)
			result[i] = list[i];
		return result;
	}
	
	/// <summary>
	/// Posts the purchase's JSON and signature to the validation URL. The callback gets true only
	/// when the reply body is exactly "SUCCESS" and false on any network error. obj must be a
	/// GooglePurchase or the cast throws.
	/// </summary>
	public static void ValidatePurchase(object obj, Action<bool> callback) {
		var form = new WWWForm();
		form.AddField("sd", ((GooglePurchase)obj).originalJson);
		form.AddField("s", ((GooglePurchase)obj).signature);
		
		var w = new WWW(APvDZ_Platform.validateURL, form);
		Singleton<RequestsServer>.Instance.StartCoroutine(
			Singleton<RequestsServer>.Instance.WaitForRequest(w, www => {
				if(string.IsNullOrEmpty(www.error)) {
					callback(www.text == "SUCCESS");
				}
				else
					callback(false);
			})
		);
	}
	
	/// <summary>
	/// PlayerPrefs key for the pipe-joined ids of the periodic reminders.
	/// </summary>
	const string notifyKeyPreferences = "NotifyId";
	/// <summary>
	/// Id of the scheduled life reminder, kept in PlayerPrefs so it survives a restart; assigning
	/// null deletes the key.
	/// </summary>
	private int? _notifyLifeId {
		get { return PlayerPrefs.HasKey("LifeNotifyId") ? (int?)PlayerPrefs.GetInt("LifeNotifyId") : null; }
		set {
			if(value != null)
				PlayerPrefs.SetInt("LifeNotifyId", (int)value);
			else
				PlayerPrefs.DeleteKey("LifeNotifyId");
		}
	}
	/// <summary>
	/// Ids are stored as one string, so {3, 7} becomes "3|7". Null or empty deletes the key, so a
	/// stored key never holds an empty list.
	/// </summary>
	private int[] _notifyId {
		get {
			if(!PlayerPrefs.HasKey(notifyKeyPreferences))
				return null;
			string[] value = PlayerPrefs.GetString(notifyKeyPreferences, string.Empty).Split(new string[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
			int[] ret = new int[value.Length];
			for(int i = 0; i < value.Length; i++)
				ret[i] = int.Parse(value[i]);
			return ret;
		}
		set {
			if(value != null && value.Length > 0) {
				string v = string.Empty;
				for(int i = 0; i < value.Length; i++) {
					if(i > 0) v += "|";
					v += value[i].ToString();
				}
				PlayerPrefs.SetString(notifyKeyPreferences, v);
			} else {
				PlayerPrefs.DeleteKey(notifyKeyPreferences);
			}
		}
	}
	
	/// <summary>
	/// Each analytics session starts only when its key is configured; reminders are cancelled
	/// because the player is back.
	/// </summary>
	public void StartSessions() {
		if(!string.IsNullOrEmpty(APvDZ_Platform.google_accountid))
			GoogleAnalytics.StartSession();
		if(!string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
			FlurryBinding.StartSession(APvDZ_Platform.flurry_key);
		RemoveNotifications();
	}
	
	/// <summary>
	/// Going to the background ends sessions and schedules reminders; returning undoes both,
	/// mirroring StartSessions and OnApplicationQuit.
	/// </summary>
	public void OnApplicationPause(bool pause) {
		if(pause) {
			if(!string.IsNullOrEmpty(APvDZ_Platform.google_accountid))
				GoogleAnalytics.StopSession();
			if(!string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
				FlurryBinding.EndSession();
			AddNotifications();
		} else {
			if(!string.IsNullOrEmpty(APvDZ_Platform.google_accountid))
				GoogleAnalytics.StartSession();
			if(!string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
				FlurryBinding.StartSession(APvDZ_Platform.flurry_key);
			RemoveNotifications();
		}
	}
	
	public void OnApplicationQuit() {
		if(!string.IsNullOrEmpty(APvDZ_Platform.google_accountid))
			GoogleAnalytics.StopSession();
		if(!string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
			FlurryBinding.EndSession();
		AddNotifications();
	}
	
	/// <summary>
	/// Scheduling is skipped whenever an id is already stored, so repeated pauses don't stack
	/// reminders. The life reminder is set only while lives are below the maximum and fires at
	/// Upgrade.maxLifesTime.
	/// </summary>
	private void AddNotifications() {
		Debug.Log("AddNotifications");
		if(Upgrade.GetLifes() < CONST.MAX_LIFE_COUNT) {
			if(_notifyLifeId == null) {
				// Picks one of three consecutive localized texts at random, in the current
				// language.
				string text = LocalizedTexts.values[0x62+UnityEngine.Random.Range(0, 3)].values[(int)Localization_APvDZ.language];
				_notifyLifeId = EtceteraAndroid.scheduleNotification((long)(Upgrade.maxLifesTime - DateTime.UtcNow).TotalSeconds, "Zombie Harvest", text, text, string.Empty);
			}
		}
		if(_notifyId == null) {
			// One reminder per entry in CONST.NOTIFICATION_PERIOD, each that many days ahead
			// expressed in seconds; a period of 1 gives 86400 seconds.
			int[] ids = new int[CONST.NOTIFICATION_PERIOD.Length];
			for(int i = 0; i < CONST.NOTIFICATION_PERIOD.Length; i++) {
				string text = LocalizedTexts.values[0x27 + UnityEngine.Random.Range(0, 3)].values[(int)Localization_APvDZ.language];
				var timeOfEvent = (DateTime.UtcNow.AddDays(CONST.NOTIFICATION_PERIOD[i]) - DateTime.UtcNow).TotalSeconds;
				ids[i] = EtceteraAndroid.scheduleNotification((long)timeOfEvent, "Zombie Harvest", text, text, string.Empty);
			}
			_notifyId = ids;
		}
	}
	
	/// <summary>
	/// Stored ids are cancelled one by one and cleared, then every notification is cancelled.
	/// </summary>
	private void RemoveNotifications() {
		Debug.Log("RemoveNotifications");
		if(_notifyLifeId != null) {
			EtceteraAndroid.cancelNotification((int)_notifyLifeId);
			_notifyLifeId = null;
		}
		if(_notifyId != null) {
			foreach(var id in _notifyId)
				EtceteraAndroid.cancelNotification(id);
			_notifyId = null;
		}
		EtceteraAndroid.cancelAllNotifications();
	}
	
	public Dictionary<long, UserData> userDatas { get { return _userDatas; } }
	
	/// <summary>
	/// The first entry's avatar is the player's; the default texture is returned when nobody is
	/// logged in.
	/// </summary>
	public Texture2D GetPlayerAvatar()
	{
		if(_userDatas.Count > 0) {
			var enumerator = _userDatas.GetEnumerator();
			enumerator.MoveNext();
			return enumerator.Current.Value.avatar;
		}
		return defaultAvatar;
	}
	
	public class UserData {
		public string name;
		public int[,] scores;
		public Texture2D avatar;
	}
	
	public enum STATE {
		ONLINE,
		CONNECTING,
		OFFLINE
	}
	
	private STATE _state = STATE.OFFLINE;
	public STATE state {
		get {
			return _state;
		}
		// onChangeState fires only on an actual change; assigning the current state is silent.
		private set {
			if(_state != value) {
				_state = value;
				CallCallback();
			}
		}
	}
	
	/// <summary>
	/// Receives the current state on each state change and after each parsed server reply or
	/// friends load.
	/// </summary>
	public Action<STATE> onChangeState;
	
	private void CallCallback() {
		if(onChangeState != null)
			onChangeState(_state);
	}
	
	/// <summary>
	/// true means the Graph request completed without a network error.
	/// </summary>
	public void CheckInternet(Action<bool> callback) {
		StartCoroutine(
			WaitForRequest(new WWW("http://graph.facebook.com/facebook/picture?redirect=false"),
			               w => callback(string.IsNullOrEmpty(w.error))
			)
		);
	}
	
	/// <summary>
	/// Loads the fallback avatar and, only when a Facebook app id is configured, initializes the
	/// SDK and subscribes to its events. Cleanup removes the same handlers under the same
	/// condition.
	/// </summary>
	public override void Init()
	{
		defaultAvatar = Resources.Load<Texture2D>("Avatar");
		if(!string.IsNullOrEmpty(APvDZ_Platform.fbAppId)) {
			FacebookAndroid.init(true);
			FacebookManager.sessionOpenedEvent += OnLoginSuccess;
			FacebookManager.loginFailedEvent += OnLoginFailed;
			FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSuccess;
			FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
			FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompletedWithUrlEvent;
			FacebookManager.dialogFailedEvent += OnDialogFailedEvent;
			Facebook.instance.useSessionBabysitter = false;
		}
	}
	
	public override void Cleanup()
	{
		if(!string.IsNullOrEmpty(APvDZ_Platform.fbAppId)) {
			FacebookManager.sessionOpenedEvent -= OnLoginSuccess;
			FacebookManager.loginFailedEvent -= OnLoginFailed;
			FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSuccess;
			FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailed;
			FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompletedWithUrlEvent;
			FacebookManager.dialogFailedEvent -= OnDialogFailedEvent;
		}
	}
	
	/// <summary>
	/// State is already CONNECTING from the forced Login, so checkState false lets Login continue
	/// instead of returning.
	/// </summary>
	private void OnLoginSuccess()
	{
		Login(false, false);
	}
	
	private void OnLoginFailed(P31Error error)
	{
		Logout();
	}
	
	/// <summary>
	/// force is off so that a second refusal logs out instead of asking again.
	/// </summary>
	private void OnReauthorizationSuccess()
	{
		CheckPermissions(false);
	}
	
	private void OnReauthorizationFailed(P31Error error)
	{
		Logout();
	}
	
	/// <summary>
	/// Only a success URL whose first query pair is named "request" is acted on. Every later pair's
	/// value is parsed as a recipient id, so "request=5&amp;to=11&amp;to=12" yields 11 and 12,
	/// which are reported as the player's invites.
	/// </summary>
	private void OnDialogCompletedWithUrlEvent(string url)
	{
		var argsAndValues = url.Split(new char[]{'?'});
		if(argsAndValues.Length == 2 && argsAndValues[0] == "fbconnect://success") {
			url = argsAndValues[1];
			
			var keyAndValues = url.Split(new char[]{'&'});
			if(keyAndValues.Length > 0) {
				switch(keyAndValues[0].Split(new char[]{'='})[0]) {
					case "request":
						List<long> toFBIds = new List<long>();
						for(int i = 1; i < keyAndValues.Length; i++) {
							var to = keyAndValues[i];
							var keyAndValue = to.Split(new char[]{'='});
							var fbId = long.Parse(keyAndValue[1]);
							toFBIds.Add(fbId);
						}
						if(_userDatas.Count > 0) {
							var enumerator = _userDatas.GetEnumerator();
							enumerator.MoveNext();
							InviteFriends(enumerator.Current.Key, toFBIds);
						}
						break;
						
					default:
						break;
				}
			}
		}
	}
	
	private void OnDialogFailedEvent(P31Error error)
	{
	}
	
	/// <summary>
	/// On error, force opens the login flow; otherwise the player is logged out. On success the
	/// player's entry is added, its picture downloaded, and permissions checked. checkState false
	/// skips the early return taken when not OFFLINE.
	/// </summary>
	public void Login(bool force = false, bool checkState = true)
	{
		if(state != STATE.OFFLINE && checkState)
			return;
		state = STATE.CONNECTING;
		
		Facebook.instance.graphRequest("v2.2/me?fields=id,name", (error, result) => {
			if(!string.IsNullOrEmpty(error)) {
				if(!force)
					Logout();
				else
					FacebookAndroid.login();
			} else {
				var me = Json.decodeObject<FacebookMeResult>(result);
				// Each user gets its own copy of the default avatar, so the download can overwrite
				// it and Logout can destroy it without touching the shared texture.
				var userData = new UserData() { name = me.name, avatar = Instantiate(Singleton<RequestsServer>.Instance.defaultAvatar) as Texture2D };
				var id = long.Parse(me.id);
				if(!_userDatas.ContainsKey(id)) {
					_userDatas.Add(id, userData);
					StartCoroutine(
						WaitForRequest(
							new WWW("http://graph.facebook.com/"+id+"/picture?width=120&height=120"),
							w => {
								if(string.IsNullOrEmpty(w.error))
									if(_userDatas.ContainsKey(id))
					       		 		w.LoadImageIntoTexture(_userDatas[id].avatar);
							}
						)
					);
				}
				CheckPermissions();
			}
		});
	}
	
	/// <summary>
	/// Destroys each avatar copy, replaces the dictionary, fails any pending wall post or like
	/// check with false, then sets OFFLINE, which fires onChangeState if the state changed.
	/// </summary>
	public void Logout()
	{
		FacebookAndroid.logout();
		
		foreach(var item in _userDatas) {
			Destroy(item.Value.avatar);
			item.Value.avatar = null;
		}
		_userDatas = new Dictionary<long, UserData>();
		
		if(_faceBookWallPostCallback != null) {
			_faceBookWallPostCallback(false);
			_faceBookWallPostCallback = null;
		}
		
		if(_faceBookLikeCallback != null) {
			_faceBookLikeCallback(false);
			_faceBookLikeCallback = null;
		}
		
		state = STATE.OFFLINE;
	}
	
	/// <summary>
	/// Does nothing while CONNECTING.
	/// </summary>
	public void Toggle() {
		if(state == STATE.ONLINE)
			Logout();
		else if(state == STATE.OFFLINE)
			Login(true, true);
	}
	
	/// <summary>
	/// All three permissions are required. With them, friends are loaded and scores requested, a
	/// pending wall post is sent and a pending like check runs. Without them, force requests the
	/// permissions; otherwise the player is logged out.
	/// </summary>
	private void CheckPermissions(bool force = true)
	{
		var permissions = FacebookAndroid.getSessionPermissions();
		if(permissions.Contains("publish_actions") && permissions.Contains("user_friends") && permissions.Contains("user_likes")) {
			Facebook.instance.graphRequest("v2.2/me/friends", (error, result) => {
					if(string.IsNullOrEmpty(error)) {
						var listResult = Json.decodeObject<FacebookFriendsResult>(result);
						var friends = listResult.data;
						List<long> ids = new List<long>();
						foreach(var friend in friends) {
							var userData = new UserData() { name = friend.name, avatar = Instantiate(Singleton<RequestsServer>.Instance.defaultAvatar) as Texture2D };
							var id = long.Parse(friend.id);
							if(!_userDatas.ContainsKey(id)) {
								_userDatas.Add(id, userData);
								StartCoroutine(
									WaitForRequest(
										new WWW("http://graph.facebook.com/"+id+"/picture?width=120&height=120"),
										w => {
											if(string.IsNullOrEmpty(w.error))
												if(_userDatas.ContainsKey(id))
					       		 					w.LoadImageIntoTexture(_userDatas[id].avatar);
										}
									)
								);
							}
							// Ids are collected even for friends already known, so the score
							// request covers every friend returned.
							ids.Add(id);
						}
						CallCallback();
						// The first key is the player's id. ONLINE is set only after the friends
						// load succeeds.
						GetScores(_userDatas.Keys.First(), ids);
						state = STATE.ONLINE;
					} else {
						Logout();
					}
				}
			);
			
			// Sends the post stored by FaceBookWallPost while the player was not yet online.
			if(_faceBookWallPostCallback != null)
				Facebook.instance.graphRequest("v2.2/me/feed", HTTPVerb.POST, new Dictionary<string,object>() { { "message" , _fbMessage },
																												{ "link" , _fbLink },
																												{ "picture" , _fbImage },
																												{ "caption" , "Zombie Harvest"} },
				(error, result) => {
					_faceBookWallPostCallback(string.IsNullOrEmpty(error));
					_faceBookWallPostCallback = null;
				});
			
			CheckLike();
		} else if(force)
			FacebookAndroid.reauthorizeWithPublishPermissions(new string[] {"publish_actions", "user_friends", "user_likes"}, FacebookSessionDefaultAudience.Everyone);
		else
			Logout();
	}
	
	/// <summary>
	/// Recipients chosen in this dialog come back through OnDialogCompletedWithUrlEvent.
	/// </summary>
	public void FacebookInviteFriends()
	{
		var caption = "apprequests";
		var dict = new Dictionary<string,string>();
		dict.Add( "title", "It's amazing!!!" );
		dict.Add( "message", "Come play my awesome game!" );
		FacebookAndroid.showDialog(caption, dict);
	}
	
	private Action<bool> _faceBookLikeCallback;
	/// <summary>
	/// Returns true only when the check starts at once. Without an app id, with a null callback,
	/// with a check already pending, or while connecting, it returns false and stores nothing. When
	/// offline the callback is stored and a forced login starts; CheckPermissions then runs the
	/// check.
	/// </summary>
	public bool CheckLike(Action<bool> callback)
	{
		if(string.IsNullOrEmpty(APvDZ_Platform.fbAppId))
			return false;
		
		if(callback == null || _faceBookLikeCallback != null)
			return false;
		if(state == STATE.CONNECTING)
			return false;
		_faceBookLikeCallback = callback;
		
		if(state == STATE.ONLINE) {
			CheckLike();
			return true;
		} else {
			Login(true, true);
			return false;
		}
	}
	
	/// <summary>
	/// If the page is not liked yet, it is opened in the browser and a second check is deferred
	/// through WaitForReturn.Do; that result goes to the callback, and any error reports false.
	/// </summary>
	private void CheckLike() {
		if(_faceBookLikeCallback != null)
			Facebook.instance.graphRequest("v2.2/me/likes/330434957130194", HTTPVerb.GET, (error, result) => {
				if(string.IsNullOrEmpty(error)) {
					bool liked = result.ToString().Contains("330434957130194");
					if(liked) {
						_faceBookLikeCallback(true);
						_faceBookLikeCallback = null;
					} else {
						WaitForReturn.Do(() => {
							Facebook.instance.graphRequest("v2.2/me/likes/330434957130194", HTTPVerb.GET, (error1, result1) => {
								if(!string.IsNullOrEmpty(error1)) {
									_faceBookLikeCallback(false);
									_faceBookLikeCallback = null;
								} else {
									bool liked1 = result1.ToString().Contains("330434957130194");
									_faceBookLikeCallback(liked1);
									_faceBookLikeCallback = null;
								}
							});
						});
						Application.OpenURL("https://www.facebook.com/zombieharvest");
					}
				} else {
					_faceBookLikeCallback(false);
					_faceBookLikeCallback = null;
				}
			});
	}
	
	private Action<bool> _faceBookWallPostCallback;
	private string _fbMessage;
	private string _fbImage;
	private string _fbLink;
	/// <summary>
	/// Gated and returning like CheckLike. Message, image and link are stored so CheckPermissions
	/// can post them after a forced login; "%username%" is replaced with "#" first.
	/// </summary>
	public bool FaceBookWallPost(string msg, string image, string link, Action<bool> callback) {
		if(string.IsNullOrEmpty(APvDZ_Platform.fbAppId))
			return false;
		if(callback == null || _faceBookWallPostCallback != null)
			return false;
		if(state == STATE.CONNECTING)
			return false;
		
		_fbMessage = msg.Replace("%username%", "#");
		_fbImage = image;
		_fbLink = link;
		_faceBookWallPostCallback = callback;
		
		if(state == STATE.ONLINE) {
			Facebook.instance.graphRequest("v2.2/me/feed", HTTPVerb.POST, new Dictionary<string,object>() { { "message" , _fbMessage },
																												{ "link" , _fbLink },
																												{ "picture" , _fbImage },
																												{ "caption" , "Zombie Harvest"} },
				(error, result) => {
					_faceBookWallPostCallback(string.IsNullOrEmpty(error));
					_faceBookWallPostCallback = null;
				});
			return true;
		} else {
			Login(true, true);
			return false;
		}
	}
	
	/// <summary>
	/// Twitter events are subscribed and the plugin initialized once, on the first post or follow
	/// check.
	/// </summary>
	private bool _twWasInit = false;
	private string _twMsg;
	private string _twImage;
	private string _twLink;
	
	/// <summary>
	/// A successful login posts the stored message, and any request or tweet sheet result is passed
	/// to TwitterWallPostResult. Thread.Sleep pauses the calling thread for 500 ms between init and
	/// login.
	/// </summary>
	private void _twitterInit() {
        TwitterManager.loginSucceededEvent += ( username ) => {
			_twPostMessage();
		};
        TwitterManager.loginFailedEvent += ( error ) => {
			TwitterWallPostResult(false);
		};
        TwitterManager.requestDidFinishEvent += ( response ) => {
			TwitterWallPostResult(true);
		};
        TwitterManager.requestDidFailEvent += ( error ) => {
			TwitterWallPostResult(false);
		};
        TwitterManager.tweetSheetCompletedEvent += ( result ) => {
			TwitterWallPostResult(result);
		};
		
		TwitterAndroid.init( APvDZ_Platform.twKey, APvDZ_Platform.twSecret, "twitterplugin" );
		Thread.Sleep(500);
		_twWasInit = true;
		
		_twitterLogin();
	}
	
	private Action<bool> _twitterCallback;
	private Action<bool> _followCallback;
	/// <summary>
	/// When already logged in, runs whichever action is pending; otherwise shows the login dialog,
	/// whose success event posts the message.
	/// </summary>
	private void _twitterLogin()
	{
		if(!TwitterAndroid.isLoggedIn()) {
			TwitterAndroid.showLoginDialog(false);
		} else {
			if(_twitterCallback != null)
				_twPostMessage();
			if(_followCallback != null)
				_checkFollow();
		}
	}
	
	/// <summary>
	/// The image name is resolved under the streaming assets raw folder and loaded through WWW; its
	/// bytes are posted with the message and link, and the outcome arrives through the request
	/// events.
	/// </summary>
	private void _twPostMessage() {
		// Post Status Update
		_twImage = Application.streamingAssetsPath + "/raw/" + _twImage;
		StartCoroutine(WaitForRequest(new WWW(_twImage), www => TwitterAndroid.postStatusUpdate( _twMsg + " " + _twLink, www.bytes )));
	}
	
	/// <summary>
	/// The outcome arrives through the request events and reaches _followCallback via
	/// TwitterWallPostResult.
	/// </summary>
	private void _checkFollow() {
		var httpMethod = "post"; // 'get' for getting, 'post' for posting, etc
		var endpoint = "/1.1/friendships/create.json";
		var parameters = new Dictionary<string,string>();
		parameters.Add("user_id", "2817132247");
		parameters.Add("follow", "true");
		TwitterAndroid.performRequest(httpMethod, endpoint, parameters);
		
	}
	
	private void _loginAndPublishScoreTwitter(string msg, string image, string link)
	{
		_twMsg = msg;
		_twImage = image;
		_twLink = link;
		
		if(!_twWasInit)
			_twitterInit();
		else
			_twitterLogin();
	}
	
	/// <summary>
	/// Returns false without storing the callback when Twitter is not configured, the callback is
	/// null, or a post or follow check is pending.
	/// </summary>
	public bool TwitterWallPost(string msg, string image, string link, Action<bool> callback)
	{
		if(string.IsNullOrEmpty(APvDZ_Platform.twKey))
			return false;
		
		if(callback == null || _twitterCallback != null || _followCallback != null)
			return false;
		_twitterCallback = callback;
		_loginAndPublishScoreTwitter(msg, image, link);
		return true;
	}
	
	/// <summary>
	/// Reports one result to both pending callbacks and clears them, so a new post or follow check
	/// can start.
	/// </summary>
	public void TwitterWallPostResult(bool value) {
		if(_twitterCallback != null)
			_twitterCallback(value);
		_twitterCallback = null;
		if(_followCallback != null)
			_followCallback(value);
		_followCallback = null;
	}
	
	/// <summary>
	/// Answers false at once when Twitter is not configured, there is no network, or another
	/// Twitter action is pending; otherwise the callback is stored and login or init proceeds.
	/// </summary>
	public void CheckTwitterFollow(Action<bool> callback)
	{
		if(string.IsNullOrEmpty(APvDZ_Platform.twKey)) {
			callback(false);
			return;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable || _twitterCallback != null || _followCallback != null) {
			callback(false);
			return;
		}
		_followCallback = callback;

		if(!_twWasInit)
			_twitterInit();
		else
			_twitterLogin();
	}
}
