/*
 * Runs the online features against GameServer on a loopback port fixed once per run. Each test
 * writes the device's account to a temp JSON file, starts a new server on that port and builds the
 * scene with Start; Player posts another player's scores to the same server so the game reads them
 * back. Store events and private flags are reached by reflection, and a test that changes static
 * prices or init flags sets them back in finally. Dispose stops the server so the next test can
 * bind the same port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The online jobs, friends on the map, free coins and posts through the example's scene, with the game's server stand-in on a
// free loopback port. The game's requests keep their host names and reach it through the http_proxy setting.
public class OnlineTests : IDisposable
{
	const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;
	/// <summary>
	/// One port for the whole run: the proxy setting is fixed at module load, so every test's
	/// server must listen here.
	/// </summary>
	static readonly int Port = FreePort();
	readonly GameServer server = new GameServer();
	readonly string account = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

	// HttpClient reads http_proxy once, at its first request: set before any test of the run makes one.
	[ModuleInitializer]
	internal static void PointAtServer()
	{
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
	}

	static int FreePort()
	{
		// Port 0 asks the system for a free port; the listener is stopped so GameServer can bind
		// it.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public OnlineTests()
	{
		Host.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		// Posts, tweets and follows are static lists that would otherwise keep earlier tests'
		// entries.
		Facebook.posts.Clear();
		TwitterAndroid.tweets.Clear();
		TwitterAndroid.follows.Clear();
		SocialAccount.path = account;
		// The page is liked by default; the like test writes the account again without it.
		Account(true);
		server.Start(Port);
	}

	public void Dispose()
	{
		server.Stop();
		SocialAccount.path = null;
		Host.Reset();
	}

	// The device's account: Ann with two friends; whether she likes the game's page.
	void Account(bool likesPage)
	{
		// The likes list holds the page id only when likesPage is true and is left empty
		// otherwise.
		File.WriteAllText(account, "{'id':'100001','name':'Ann','friends':[{'id':'100002','name':'Bob'},{'id':'100003','name':'Cid'}],"
			+ "'likes':[" + (likesPage ? "'330434957130194'" : "") + "],'permissions':['publish_actions','user_friends','user_likes'],"
			+ "'twitter':'ann'}");
	}

	// Another player's phone sends its points to the game's server; returns the server's answer.
	static string Player(long id, string level, int points)
	{
		// The friends list names the device's account, and the score keys pair location and level:
		// "00-04" is location 0, level 4, the level the first test also scores with
		// SetLevelPoints(0, 4, …).
		string cmd = "{\"fbid\":" + id + ",\"friends\":[100001],\"scores\":{\"" + level + "\":" + points + "}}";
		// Blocks on Result until the server answers.
		using (var http = new HttpClient())
			return http.PostAsync("http://api.game-server.example/pvz.php",
				new FormUrlEncodedContent(new Dictionary<string, string> { { "cmd", cmd } })).Result.Content.ReadAsStringAsync().Result;
	}

	// The game starts (signing Ann in at once) at menu `menu`.
	static void Start(int menu = 0)
	{
		MenuController.startMenuIndex = menu;
		SceneBuilder.Build(false);
		Host.Frames(8);
	}

	[Fact]
	public void ConnectSeeAFriendsScoreDisconnectAndNoConnection()
	{
		// Posted before the game starts, so the score is on the server when the game first asks.
		Player(100002, "00-04", 1500);
		APvDZ_Progress.SetLevelPoints(0, 4, 900);
		Start();
		Assert.Equal(RequestsServer.STATE.ONLINE, RequestsServer.Instance.state);
		// Posting again returns the device account's 900 for the level, so the game has sent its
		// own score.
		Assert.Contains("\"100001\":{\"00-04\":900}", Player(100002, "00-04", 1500));
		MenuController.GetMenu<LevelSelectMenu>().PlayLevel(4);
		Host.Frame();
		FBMenu fb = MenuController.GetMenu<BriefingMenu>().fbMenu;
		Assert.True(fb.stateObjects[2].activeSelf);
		// Ranked by score: the friend's 1500 above the device's 900.
		Assert.Equal(new[] { "1 Bob 1500", "2 Ann 900" }, fb.slots.Where(s => s.playerName.gameObject.activeSelf)
			.Select(s => s.position.text + " " + s.playerName.text + " " + s.score.text));

		// Signing out empties the ranking and shows invite buttons.
		RequestsServer.Instance.Toggle();
		Assert.True(fb.stateObjects[0].activeSelf);
		Assert.False(fb.slots[0].playerName.gameObject.activeSelf);
		Assert.True(fb.slots[1].inviteButton.activeSelf);

		// Offline, Connect opens the no-internet message in the shop's wait menu instead of
		// connecting.
		Host.reachability = NetworkReachability.NotReachable;
		fb.Connect();
		WaitMenu wait = MenuController.GetMenu<ShopMenu>().waitMenu;
		Assert.Same(wait, BaseMenu.activePopupMenu);
		Assert.Equal(LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), wait.text.text);

		wait.Answer(false);
		Host.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		fb.Connect();
		Assert.True(fb.stateObjects[1].activeSelf);
		// Back online, Connect shows the connecting state, and six frames later the ranking is
		// back.
		Host.Frames(6);
		Assert.Equal("Bob", fb.slots[0].playerName.text);
	}

	[Fact]
	public void InvitedFriendsGiveLivesBackOnce()
	{
		Start();
		for (int i = 0; i < 3; i++)
			Upgrade.SpendLife();
		FBMenu fb = MenuController.GetMenu<BriefingMenu>().fbMenu;
		fb.Invite();
		Host.Frames(3);
		// The first invite gives lives back, to one short of the maximum; inviting again gives
		// nothing more.
		Assert.Equal(CONST.MAX_LIFE_COUNT - 1, Upgrade.GetLifes());
		fb.Invite();
		Host.Frames(3);
		Assert.Equal(CONST.MAX_LIFE_COUNT - 1, Upgrade.GetLifes());
	}

	[Fact]
	public void NotificationsScheduledInTheBackgroundAndCancelledOnReturn()
	{
		Start();
		// A spent life makes one more notification due: pausing schedules
		// NOTIFICATION_PERIOD.Length + 1 and resuming cancels all; with lives full again, quitting
		// schedules only NOTIFICATION_PERIOD.Length.
		Upgrade.SpendLife();
		Host.Pause(true);
		Assert.Equal(CONST.NOTIFICATION_PERIOD.Length + 1, EtceteraAndroid.notifications.Count);
		Assert.Contains("Flurry: EndSession", Host.log);
		Host.Pause(false);
		Assert.Empty(EtceteraAndroid.notifications);
		Upgrade.SetMaxLifes();
		Host.Quit();
		Assert.Equal(CONST.NOTIFICATION_PERIOD.Length, EtceteraAndroid.notifications.Count);
	}

	[Fact]
	public void ConsumableCountsOnlyWhenTheServerValidatesIt()
	{
		// A Google Play build (a placeholder, not a key): consumables are validated by the game's server.
		APvDZ_Platform.publicKey = "test";
		// Clearing both init flags makes the purchase setup run again at Start, now with the key
		// set.
		typeof(MenuController).GetField("_purchaseInit", Statics).SetValue(null, false);
		typeof(AM_Purchase).GetField("_wasInit", Statics).SetValue(null, false);
		// Saved so finally can restore the prices the inventory answer overwrites.
		string packPrice = ShopDesc.list[21].price, dealPrice = Discount.prices[0];
		try
		{
			Start();
			Assert.Contains("APvDZ_Purchase Init result:True", Host.log);
			// The store's prices (test code answers the inventory) replace the ones the shop and the deals show.
			string[] skus = (string[])typeof(AM_Purchase).GetField("_items", Statics).GetValue(null);
			((Delegate)typeof(GoogleIABManager).GetField("queryInventorySucceededEvent", Statics).GetValue(null)).DynamicInvoke(
				new List<GooglePurchase>(), new List<GoogleSkuInfo> { new GoogleSkuInfo { productId = skus[0], price = "US$\u00a01.23" },
					new GoogleSkuInfo { productId = skus[11], price = "PLN 2,49" } });
			// Answered prices replace the shown ones: the coin pack takes the store's text, the
			// deal drops its currency code to "2,49", and item 25, not answered, keeps "14.99".
			Assert.Equal("US$ 1.23", ShopDesc.list[21].price);
			Assert.Equal("2,49", Discount.prices[0]);
			Assert.Equal("14.99", ShopDesc.list[25].price);
			ShopMenu shop = MenuController.GetMenu<ShopMenu>();
			int coins = Upgrade.GetCoins();
			BuyPaid(shop);
			// With no validation answer from the server, the consumed pack adds no coins and the
			// request-failure text shows.
			Assert.Equal(coins, Upgrade.GetCoins());
			Assert.Equal(LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL), shop.waitMenu.text.text);

			// The server validates only when the form's "s" field is "signed", the signature
			// BuyPaid sends.
			server.paths[GameServer.ValidatePath] = form => form["s"] == "signed" ? "SUCCESS" : "NO";
			BuyPaid(shop);
			Assert.Equal(coins + CONST.PRICE_COINS[0], Upgrade.GetCoins());
			Assert.IsType<SuccessMenu>(BaseMenu.activePopupMenu);
		}
		finally
		{
			ShopDesc.list[21].price = packPrice;
			Discount.prices[0] = dealPrice;
			APvDZ_Platform.publicKey = "";
			typeof(MenuController).GetField("_purchaseInit", Statics).SetValue(null, false);
			typeof(AM_Purchase).GetField("_wasInit", Statics).SetValue(null, false);
		}
	}

	// The first coin pack, paid: test code fires the store's consume event for it, as Google Play would.
	static void BuyPaid(ShopMenu shop)
	{
		shop.BuyCoins(0);
		string sku = ((string[])typeof(AM_Purchase).GetField("_items", Statics).GetValue(null))[0];
		var paid = (Delegate)typeof(GoogleIABManager).GetField("consumePurchaseSucceededEvent", Statics).GetValue(null);
		paid.DynamicInvoke(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
			originalJson = "{\"productId\":\"" + sku + "\"}", signature = "signed" });
		// Three frames for the validation request and its answer.
		Host.Frames(3);
	}

	[Fact]
	public void FriendsAvatarsOnTheirFurthestLevels()
	{
		Player(100002, "00-04", 1500);
		Player(100003, "01-02", 700);
		for (int i = 0; i < 4; i++)
			APvDZ_Progress.SetLevelPoints(0, i, 1000);
		Start(2);
		LevelSelectMenu map = MenuController.GetMenu<LevelSelectMenu>();
		FriendAvatar[] shown = map.friendAvatars.Where(a => a.gameObject.activeSelf).ToArray();
		Assert.Equal(2, shown.Length);
		// Each avatar is anchored at its friend's furthest level button: "00-04" at button 4 and
		// "01-02" at 32, location 1's level 2 counting 30 levels per location.
		Assert.Equal(map.buttons[4].GetComponent<RectTransform>().anchorMax, shown[0].rectTransform.anchorMin);
		Assert.Equal(map.buttons[32].GetComponent<RectTransform>().anchorMax, shown[1].rectTransform.anchorMin);
		Assert.Same(RequestsServer.Instance.userDatas[100003].avatar, shown[1].image.texture);

		RequestsServer.Instance.Logout();
		// Signing out hides every friend avatar.
		Assert.DoesNotContain(map.friendAvatars, a => a.gameObject.activeSelf);
	}

	[Fact]
	public void LikeFollowAndAdvertRewardedOnce()
	{
		Account(false);
		Start();
		ShopMenu shop = MenuController.GetMenu<ShopMenu>();
		int coins = Upgrade.GetCoins();
		shop.LikeFB();
		Host.Frames(2);
		// Without the like, the page opens in the browser and no coins are paid; the account is
		// liked while paused, resuming pays 400, and a second like pays nothing.
		Assert.StartsWith("https://www.facebook.com/", Host.openedUrls.Single());
		Assert.Equal(coins, Upgrade.GetCoins());
		Host.Pause(true);
		Account(true); // liked in the browser, then back to the game
		Host.Pause(false);
		Host.Frames(2);
		Assert.Equal(coins + 400, Upgrade.GetCoins());
		shop.LikeFB();
		Host.Frames(2);
		Assert.Equal(coins + 400, Upgrade.GetCoins());

		shop.FollowTW();
		Host.Frames(2);
		Assert.Equal(new[] { "2817132247" }, TwitterAndroid.follows);
		// Following pays another 400.
		Assert.Equal(coins + 800, Upgrade.GetCoins());

		shop.GetFreeCoins();
		Host.Frame();
		Assert.Equal(coins + 800 + PAI_ADV.REWARD_COINS, Upgrade.GetCoins());
		Host.reachability = NetworkReachability.NotReachable;
		shop.GetFreeCoins();
		// Offline, free coins show the no-internet message instead.
		Assert.Equal(LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), shop.waitMenu.text.text);
	}

	[Fact]
	public void AchievementPostedAndRecorded()
	{
		Start();
		AchievementsSlot slot = MenuController.GetMenu<AchievementsMenu>().achievementsTab.slots[1];
		slot.PostFacebook();
		Host.Frames(2);
		// The post's message holds the second line of the achievement's description, and the post
		// is recorded as done.
		Assert.Contains(AchievementDesc.list[1].description[0].Split('\n')[1], (string)Facebook.posts.Single()["message"]);
		Assert.True(APvDZ_Progress.WasPostedFacebook((ACHIEVEMENT)1));
		Assert.True(slot.toDisable[2].transform.GetChild(0).gameObject.activeSelf);

		slot.PostTwitter();
		Host.Frames(2);
		string tweet = TwitterAndroid.tweets.Single();
		Assert.Contains(AchievementDesc.list[1].description[0].Split('\n')[1], tweet);
		// The tweet ends with the first social link; only the posted achievement is marked.
		Assert.EndsWith(APvDZ_Platform.social_link[0], tweet);
		Assert.True(APvDZ_Progress.WasPostedTwitter((ACHIEVEMENT)1));
		Assert.False(APvDZ_Progress.WasPostedTwitter((ACHIEVEMENT)0));

		// Registers the scenes before loading the level scene by name.
		SceneBuilder.Register();
		Host.LoadScene(SceneBuilder.Level);
		Host.Frame();
		AchievementsNewWindow window = MenuController.GetMenu<AchievementsNewWindow>();
		APvDZ_Progress.newAchievements.Clear();
		// Queues achievements 2 and 3 for the window, which shows the first of them.
		APvDZ_Progress.newAchievements.Add(2);
		APvDZ_Progress.newAchievements.Add(3);
		window.Show(MenuController.GetMenu<GameMenu>());
		window.PostFacebook();
		Host.Frames(2);
		Assert.True(APvDZ_Progress.WasPostedFacebook((ACHIEVEMENT)2));
		// The next achievement can be posted too.
		window.ClickBackButton();
		Assert.True(window.postButtons[0].interactable);
	}
}
