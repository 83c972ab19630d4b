/*
 * Runs full menu flows on the scenes SceneBuilder registers. Each test seeds progress, coins,
 * medals or lives through the game's static APIs, opens a scene with Load or plays a level to its
 * end with Finish, then drives menus by calling their methods or Host.Back and Host.Frame and
 * checks labels and saved values. Purchases meant to succeed are answered by Pay, which reaches
 * private static fields of the store classes by reflection; a purchase left unanswered ends, a
 * couple of frames later, in the failure texts some tests check. Dispose fails any test whose run
 * logged an exception or error line.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test per menu job, on the scenes SceneBuilder builds.
public class JobTests : IDisposable
{
	public JobTests()
	{
		StateTests.NewGame();
		// A purchase an earlier test left unanswered would block the store, as in a restarted game it would not.
		typeof(AM_Purchase).GetField("_purchaseResultCallback", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Registers the scenes before any Load, which opens them by name.
		SceneBuilder.Register();
	}

	// The engine logs an exception thrown inside a message instead of passing it on: none may happen.
	public void Dispose()
	{
		File.Delete(PlayerPrefs.path);
		Assert.DoesNotContain(Host.log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
	}

	// Loads a scene at the given menu (2 is the map) and runs its first frames.
	static void Load(string scene, int menu = 0)
	{
		// Set before LoadScene, since the menus pick their start menu as the scene starts.
		MenuController.startMenuIndex = menu;
		Host.LoadScene(scene);
		Host.Frames(2);
	}

	static T Menu<T>() where T : BaseMenu { return MenuController.GetMenu<T>(); }
	/// <summary>
	/// Includes inactive objects, as a WaitMenu is hidden until shown; First throws if no menu has
	/// that name.
	/// </summary>
	static WaitMenu Wait(string name) { return SceneBuilder.canvas.GetComponentsInChildren<WaitMenu>(true).First(w => w.gameObject.name == name); }
	static string Text(TEXT_ID id) { return LocalizedTexts.GetValue(id); }
	/// <summary>
	/// The first description entry split on newlines, so Line(14, 0) is the first line of shop item
	/// 14's text.
	/// </summary>
	static string Line(int shopItem, int line) { return ShopDesc.list[shopItem].description[0].Split('\n')[line]; }
	static void Won(int location, int level, int points) { APvDZ_Progress.SetLevelPoints(location, level, points); }

	// The store answers a paid purchase: test code raises its success event, as a paying user would.
	static void Pay(APvDZ_ITEM item)
	{
		string[] skus = (string[])typeof(AM_Purchase).GetField("_items", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		var paid = (Action<AmazonReceipt>)typeof(AmazonIAPManager).GetField("purchaseSuccessfulEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// The SKU is the one at the item's index in the store's own list; the event delegate is
		// null and the call throws if nothing has subscribed to it.
		paid(new AmazonReceipt { sku = skus[(int)item] });
		Host.Frame();
	}

	// Plays the level in the level scene to its end, as the level's play would.
	static void Finish(int location, int level, int points, int coins, bool win)
	{
		// Note the order: level first, then location, the reverse of Finish's own parameters.
		GameLogic.SetLevelLocationNumber(level, location);
		Load(SceneBuilder.Level);
		// Only achievements earned by this GameOver are then left to show.
		APvDZ_Progress.newAchievements.Clear();
		GameLogic.points = points;
		GameLogic.coins = coins;
		GameLogic.GameOver(win);
		Host.Frame();
	}

	[Fact]
	public void MapShowsProgress()
	{
		// Level 0 at 2000 points and levels 1 to 9 at 1100 to 1900; the checks expect three stars
		// for level 0 and one for level 9, and the 12 in "12/45" matches three plus one for each
		// of levels 1 to 9.
		Won(0, 0, 2000);
		for (int i = 1; i < 10; i++) Won(0, i, 1000 + 100 * i);
		Load("interface", 2);
		LevelSelectMenu map = Menu<LevelSelectMenu>();
		Assert.Same(map, BaseMenu.activeMenu);
		// The next level to play is 10, the first one not won, so button 10 is open and 11 locked.
		Assert.Equal(10, GameLogic.levelLocationNumber);
		Assert.Equal(3, map.buttons[0].stars.Count(s => s.activeSelf));
		Assert.Equal(1, map.buttons[9].stars.Count(s => s.activeSelf));
		Assert.False(map.buttons[10].locked.activeSelf);
		Assert.True(map.buttons[11].locked.activeSelf);
		Assert.False(map.bossAvatars[0].gameObject.activeSelf);
		Assert.True(map.bossAvatars[1].gameObject.activeSelf);
		Assert.Equal("12/45", map.locationLocks[1].starLabels.text);
		Assert.False(map.locationLocks[1].unlockButton.activeSelf);
		Assert.True(map.locationLocks[1].baloon.gameObject.activeSelf);
		Assert.False(map.shopCount.transform.parent.gameObject.activeSelf);
		// A location with a won level is open without its stars or coins.
		Won(1, 0, 10);
		Load("interface", 2);
		Assert.True(Upgrade.WasLocationUnlocked(1));
	}

	[Fact]
	public void WinWalksOnAndUnlocksLocation()
	{
		// Levels 0 to 28 are won at 2000 up to 7600 points; finishing level 29 completes the first
		// location and earns "Garden cleared".
		for (int i = 0; i < 29; i++) Won(0, i, 2000 + 200 * i);
		APvDZ_Progress.newAchievements.Clear();
		Finish(0, 29, 8000, 50, true);
		Assert.Equal("Garden cleared", Menu<AchievementsNewWindow>().caption.text);
		Assert.True(LevelSelectMenu.needMove);
		// Makes a hot deal due, the one the map shows once the walk is over.
		PlayerPrefs.SetString("DiscountNext", "0");
		Menu<WinLoseMenu>().NextLevel();
		Host.Frames(2);
		LevelSelectMenu map = Menu<LevelSelectMenu>();
		Assert.Same(map, BaseMenu.activeMenu);
		Assert.True(Upgrade.WasLocationUnlocked(1));
		// Location 1 stays darkened while the walk to it plays and is lit within the next 60
		// frames.
		Assert.True(map.locationLocks[1].dark.gameObject.activeSelf);
		Host.Frames(60);
		Assert.False(map.locationLocks[1].dark.gameObject.activeSelf);
		// The hot deal due after the walk; closing it opens the next level's briefing over the map.
		Assert.Same(Menu<HotDealMenu>(), BaseMenu.activePopupMenu);
		Host.Back();
		Host.Frame();
		Assert.IsType<BriefingMenu>(BaseMenu.activePopupMenu);
		// Captions count from 1: level index 30 is shown as "Level 31".
		Assert.Equal("Level 31", Menu<BriefingMenu>().caption.text);
		Assert.Equal(30, GameLogic.levelLocationNumber);
		// The map was a one-time start: the level scene opens at its game menu.
		Host.LoadScene(SceneBuilder.Level);
		Host.Frames(2);
		Assert.Same(Menu<GameMenu>(), BaseMenu.activeMenu);
	}

	[Fact]
	public void UnlockLocationForCoins()
	{
		Load("interface", 2);
		LevelSelectMenu map = Menu<LevelSelectMenu>();
		WaitMenu window = Wait("openLocationWindow"), wait = Wait("waitMenu");
		map.OpenLocation(1);
		Assert.Equal("0/45", window.text.text);
		window.Answer(true);
		Assert.Same(wait, BaseMenu.activePopupMenu);
		// With no coins, "5000 more" means the location costs 5000; the pack offered holds 7000,
		// so once paid 7000 − 5000 = 2000 coins remain, as checked below.
		Assert.Equal("You need 5000 more coins.\nBuy a pack of 7000 coins?", wait.text.text);
		wait.Answer(true);
		// Nothing answers this purchase: two frames later the wait menu shows the failure caption
		// and the location stays locked.
		Host.Frames(2);
		Assert.Equal(Text(TEXT_ID.PROC_FAIL), wait.caption.text);
		Assert.False(Upgrade.WasLocationUnlocked(1));

		wait.Answer(false);
		map.OpenLocation(1);
		window.Answer(true);
		wait.Answer(true);
		Pay((APvDZ_ITEM)2);
		Assert.True(Upgrade.WasLocationUnlocked(1));
		Assert.Equal(2000, Upgrade.GetCoins());
	}

	[Fact]
	public void RefillLivesWithBoughtMedals()
	{
		// Three lives are spent and one medal is held, too few for a refill.
		for (int i = 0; i < 3; i++) Upgrade.SpendLife();
		Upgrade.AddMedals(1);
		Load("interface", 2);
		Menu<LevelSelectMenu>().ShowLifes();
		Wait("healthMenu").Answer(true);
		Assert.Equal(Text(TEXT_ID.NOT_ENOUGH_MEDAL_CAPTION), EtceteraAndroid.pendingAlert);
		// Button 1 of the alert starts a medal purchase; while it waits the lives stay at 2.
		EtceteraAndroid.PressAlertButton(1);
		Assert.Equal(Text(TEXT_ID.PROC_WAIT), Wait("waitMenu").caption.text);
		Assert.Equal(2, Upgrade.GetLifes());
		Pay(APvDZ_ITEM.STACK);
		Assert.Equal(5, Upgrade.GetLifes());
		// The bought stack adds MEDAL_PRICE[0] medals, and the refill to 5 lives spends 2 of them.
		Assert.Equal(1 + CONST.MEDAL_PRICE[0] - 2, Upgrade.GetMedals());
		Assert.Null(BaseMenu.activePopupMenu);
	}

	[Fact]
	public void ShopHotDealAndBackToMainMenu()
	{
		// A due hot deal pops up over the map at load; the first back press closes it.
		PlayerPrefs.SetString("DiscountNext", "0");
		Load("interface", 2);
		LevelSelectMenu map = Menu<LevelSelectMenu>();
		ShopMenu shop = Menu<ShopMenu>();
		Host.Back();
		Host.Frame();
		// Opening the shop at tab 3 shows the medals tab rather than the plants tab.
		map.OpenShop(3);
		Assert.Same(shop, BaseMenu.activeMenu);
		Assert.True(shop.shopMedalsTab.gameObject.activeSelf);
		Assert.False(shop.shopPlantsTab.gameObject.activeSelf);
		shop.ClickBackButton();
		Assert.Same(map, BaseMenu.activeMenu);
		map.OpenHotDeal(0);
		Assert.Same(Menu<HotDealMenu>(), BaseMenu.activePopupMenu);
		// With the deal open, the map's own back button keeps the map in front; back presses then
		// close the popup and return to the main menu.
		map.ClickBackButton();
		Assert.Same(map, BaseMenu.activeMenu);
		Host.Back();
		Host.Frame();
		Assert.Null(BaseMenu.activePopupMenu);
		Host.Back();
		Host.Frame();
		Assert.Same(Menu<MainMenu>(), BaseMenu.activeMenu);
	}

	[Fact]
	public void ShopOpensWithBadgesAndTabs()
	{
		Upgrade.AddCoins(600);
		PlayerPrefs.SetString("DiscountNext", "0");
		// Starts a discount for the sales tab checked at the end.
		Discount.StartNext();
		Load("interface");
		ShopMenu shop = Menu<ShopMenu>();
		shop.OpenTab(2); // left open last time
		// Opening the shop goes to the plants tab whatever tab was left open.
		shop.OpenWithBack(Menu<MainMenu>());
		Host.Frame();
		Assert.True(shop.shopPlantsTab.gameObject.activeSelf);
		Assert.False(shop.shopCoinsTab.gameObject.activeSelf);
		Assert.Equal("600", shop.coinsCount.text);
		Assert.Equal("4", shop.upgradeCount.text);
		Assert.Equal("3", shop.powerupCount.text);
		Assert.Equal("2", shop.saleCount.text);
		Assert.True(shop.salesTabButton.interactable);
		// With 600 coins the first plant's price reads 500; the first powerup offer's price is
		// white and the second gray.
		Assert.Equal("500", shop.shopPlantsTab.slots[0].price.text);
		shop.OpenTab(1);
		ShopPowerupsSlot[] offers = shop.shopPowerupsTab.slots;
		Assert.Equal(Line(14, 0), offers[0].caption.text);
		Assert.Equal(Color.white, offers[0].price.color);
		Assert.Equal(Line(15, 0), offers[1].caption.text);
		Assert.Equal(Color.gray, offers[1].price.color);
		shop.OpenTab(3);
		Assert.Equal(Line(31, 0), shop.shopMedalsTab.slots[0].caption.text);
		shop.OpenTab(2);
		Assert.False(shop.shopCoinsTab.slots[5].gameObject.activeSelf);
		Assert.Equal(Line(21, 0), shop.shopCoinsTab.slots[0].caption.text);
		shop.OpenTab(5);
		Assert.True(shop.shopSalesTab.allPlants.gameObject.activeSelf);
		Assert.Equal("-50%", shop.shopSalesTab.deals[0].discountValue.text);
		Assert.False(shop.shopSalesTab.deals[1].gameObject.activeSelf);
	}

	[Fact]
	public void BuyPlantForCoinsOrOfferCoins()
	{
		Upgrade.AddCoins(600);
		Load("interface");
		ShopMenu shop = Menu<ShopMenu>();
		shop.OpenWithBack(Menu<MainMenu>());
		// The first plant costs 500 of the 600 coins, leaving 100.
		shop.BuyPlant(0);
		Assert.Equal(1, Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER));
		Assert.Equal(100, Upgrade.GetCoins());
		Assert.Equal(Line(0, 0), Menu<SuccessMenu>().caption.text);
		Menu<SuccessMenu>().ClickBackButton();
		shop.BuyPlant(1);
		// 100 coins and "200 more" put the second plant at 300; the pack offered holds 1000.
		Assert.Equal("You need 200 more coins.\nBuy a pack of 1000 coins?", shop.waitMenu.text.text);
		shop.waitMenu.Answer(true);
		// The unanswered purchase ends in the request-failure text with the plant still unbought.
		Host.Frames(2);
		Assert.Equal(Text(TEXT_ID.PROC_REQUEST_FAIL), shop.waitMenu.text.text);
		Assert.Equal(0, Upgrade.GetValue(UPGRADE_ENTITY.TOMATO));
		Upgrade.AddCoins(23000);
		shop.BuyPlant(7);
		// Plants 7 and 8 together spend exactly 23000 of the 23100 held, leaving 100; afterwards
		// pepper is at 2 and added damage is on.
		shop.BuyPlant(8);
		Assert.Equal(2, Upgrade.GetValue(UPGRADE_ENTITY.PEPPER));
		Assert.True(Upgrade.IsAddDamage());
		Assert.Equal(100, Upgrade.GetCoins());
		// Nothing is left to upgrade, however many coins there are.
		Upgrade.AddCoins(8000);
		Assert.Equal("0", shop.upgradeCount.text);
	}

	[Fact]
	public void BuyPowerupOffer()
	{
		Upgrade.AddCoins(2500);
		Load("interface");
		ShopMenu shop = Menu<ShopMenu>();
		shop.OpenWithBack(Menu<MainMenu>());
		Host.Frame();
		shop.BuyPowerup(3);
		// Offer 3 gives 8 of spec 1 and leaves 1300 of the 2500 coins, so it costs 1200.
		Assert.Equal(new[] { 0, 8, 0 }, new[] { Upgrade.GetSpec(0), Upgrade.GetSpec(1), Upgrade.GetSpec(2) });
		Assert.Equal("1300", shop.coinsCount.text);
		Assert.Same(Menu<SuccessMenu>(), BaseMenu.activePopupMenu);
		Assert.Equal(Line(17, 0), Menu<SuccessMenu>().caption.text);
	}

	[Fact]
	public void BuyForMoneyThroughTheStore()
	{
		Load("interface");
		ShopMenu shop = Menu<ShopMenu>();
		shop.OpenWithBack(Menu<MainMenu>());
		shop.BuyCoins(1);
		Host.Frames(2);
		// The first coin purchase is left unanswered and fails with no coins added; the second is
		// paid.
		Assert.Equal(Text(TEXT_ID.PROC_FAIL), shop.waitMenu.caption.text);
		Assert.Equal(0, Upgrade.GetCoins());
		shop.BuyCoins(1);
		Pay((APvDZ_ITEM)1);
		// PRICE_COINS holds the coin count each pack adds, here pack 1's, starting from none.
		Assert.Equal(CONST.PRICE_COINS[1], Upgrade.GetCoins());
		Assert.Equal(Line(22, 0), Menu<SuccessMenu>().caption.text);
		shop.BuyMedals(2);
		Pay(APvDZ_ITEM.MEDAL_1 + 2);
		Assert.Equal(CONST.MEDAL_PRICE[2], Upgrade.GetMedals());
		shop.BuyDoubleCoins();
		Pay(APvDZ_ITEM.DOUBLE);
		Assert.True(Upgrade.doubleCoins);
		shop.Restore();
		// With no store answer, restoring shows the request-failure text at once, without a frame.
		Assert.Equal(Text(TEXT_ID.PROC_REQUEST_FAIL), shop.waitMenu.text.text);
	}

	[Fact]
	public void ResetProgress()
	{
		Upgrade.AddCoins(900);
		Upgrade.SetValue(UPGRADE_ENTITY.CORN, 2);
		Won(0, 0, 1500);
		Load("interface");
		ShopMenu shop = Menu<ShopMenu>();
		shop.OpenWithBack(Menu<MainMenu>());
		Host.Frame();
		// Coins, plant levels and level points all go back to zero, and plant slot 5 shows its
		// base price again.
		shop.ResetProgress();
		Assert.Equal("0", shop.coinsCount.text);
		Assert.Equal(0, Upgrade.GetValue(UPGRADE_ENTITY.CORN));
		Assert.Equal(0, APvDZ_Progress.GetLevelPoints(0, 0));
		Assert.Equal(CONST.PRICE_PLANT[5].ToString(), shop.shopPlantsTab.slots[5].price.text);
	}

	[Fact]
	public void CountersFollowChanges()
	{
		Load("interface", 2);
		LevelSelectMenu map = Menu<LevelSelectMenu>();
		Upgrade.AddCoins(1250);
		Upgrade.AddMedals(4);
		// The labels are read right after the changes, with no frame between, so they update on
		// each change.
		Assert.Equal("1250", map.coinsCount.text);
		Assert.Equal("4", map.medalsCount.text);
		Assert.Equal("13", map.shopCount.text);
		map.OpenShop(0);
		Host.Frame();
		ShopMenu shop = Menu<ShopMenu>();
		Upgrade.SpendCoins(250);
		Assert.Equal("1000", shop.coinsCount.text);
		Assert.Equal("4", shop.medalsCount.text);
		// The hidden map's label follows the spending too, while the shop is in front.
		Assert.Equal("1000", map.coinsCount.text);
	}

	[Fact]
	public void BuyPowerupDuringLevel()
	{
		Upgrade.AddCoins(700);
		Load(SceneBuilder.Level);
		GameMenu game = Menu<GameMenu>();
		BuyPowerupMenu buy = Menu<BuyPowerupMenu>();
		bool? answer = null;
		// Show takes the menu to return to and a callback with the answer; answer stays null until
		// it is called.
		buy.Show(0, game, ok => answer = ok);
		Assert.Equal(Line(18, 0), buy.slots[0].caption.text);
		Assert.Equal("700", buy.coinsCount.text);
		buy.Buy(0);
		// A coin purchase answers true at once, leaving spec 0 at 3 and the game menu in front
		// with no popup.
		Assert.True(answer);
		Assert.Equal(3, Upgrade.GetSpec(0));
		Assert.Same(game, BaseMenu.activeMenu);
		Assert.Null(BaseMenu.activePopupMenu);
		buy.Show(0, game, ok => answer = ok);
		buy.Buy(1);
		// The second powerup costs more than is left, so the coin pack offer opens.
		Assert.Equal("You need 1000 more coins.\nBuy a pack of 1000 coins?", Wait("waitMenu").text.text);
	}

	[Fact]
	public void ContinueForMedalOrLoseOnTimeout()
	{
		Upgrade.AddMedals(1);
		Load(SceneBuilder.Level);
		AdditionalLifeMenu life = Menu<AdditionalLifeMenu>();
		// Marks the level as ended so the continue has something to undo.
		GameLogic.isEnd = true;
		life.SetActive(true);
		life.Continue();
		Assert.Equal(0, Upgrade.GetMedals());
		Assert.False(GameLogic.isEnd);
		life.SetActive(true);
		// After 50 frames the timer is about half full; 60 more run it out, the level is lost and
		// loseCount reads 1.
		Host.Frames(50);
		Assert.Same(life, BaseMenu.activePopupMenu);
		Assert.InRange(life.timer.fillAmount, 0.4f, 0.6f);
		Host.Frames(60);
		Assert.True(GameLogic.isLose);
		Assert.Equal(1, WinLoseMenu.loseCount);
		Assert.Same(Menu<WinLoseMenu>(), BaseMenu.activeMenu);
	}

	[Fact]
	public void ResultCountsUp()
	{
		Upgrade.doubleCoins = true;
		Won(0, 5, 1000);
		// Level 0 ends with 1800 points and 75 coins while coins are doubled: the counters run up
		// over about 90 frames to 1800 and 75 × 2 = 150.
		Finish(0, 0, 1800, 75, true);
		WinLoseMenu result = Menu<WinLoseMenu>();
		Assert.Same(result, BaseMenu.activeMenu);
		Assert.Equal("Level 1", result.caption.text);
		Host.Frames(10);
		Assert.InRange(int.Parse(result.pointsCount.text), 1, 1799);
		Host.Frames(50); // the second half doubles the coins
		// Above the earned 75, so the doubling is already under way.
		Assert.InRange(int.Parse(result.coinsCount.text), 76, 149);
		Host.Frames(30);
		Assert.Equal("1800", result.pointsCount.text);
		Assert.Equal("150", result.coinsCount.text);
		Assert.True(result.doubleCoinsAnim.gameObject.activeSelf);
		// At 1800 points star 2 is full and star 3 is 0.6 full.
		Assert.Equal(1f, result.stars[1].fillAmount);
		Assert.Equal(0.6f, result.stars[2].fillAmount, 3);
		Assert.Equal(Color.white, result.newHighScore.color);
	}

	[Fact]
	public void AfterResultRestartOrTemporaryUpgrade()
	{
		Won(0, 5, 2000);
		Finish(0, 6, 2000, 10, true);
		WinLoseMenu result = Menu<WinLoseMenu>();
		// All lives spent and two medals held: restarting asks to refill, which spends both
		// medals, and the restart then costs one life.
		for (int i = 0; i < CONST.MAX_LIFE_COUNT; i++) Upgrade.SpendLife();
		Upgrade.AddMedals(2);
		result.RestartLevel(true);
		Wait("healthMenu").Answer(true);
		Assert.Equal(0, Upgrade.GetMedals());
		Assert.Equal(CONST.MAX_LIFE_COUNT - 1, Upgrade.GetLifes());
		Assert.Same(Menu<GameMenu>(), BaseMenu.activeMenu);

		// 700 left after the 1300 price means 2000 coins were held when the temporary upgrade was
		// bought.
		Upgrade.AddCoins(1990);
		GameLogic.GameOver(true);
		// Back on the won result brings up the temporary upgrade popup.
		Host.Back();
		Host.Frame();
		TempUpgradeMenu temp = Menu<TempUpgradeMenu>();
		Assert.Same(temp, BaseMenu.activePopupMenu);
		Assert.Equal("1300", temp.price.text);
		temp.Answer(true);
		Assert.Equal(2, Upgrade.GetValue(UPGRADE_ENTITY.TOMATO));
		Assert.Equal(700, Upgrade.GetCoins());
		Menu<SuccessMenu>().ClickBackButton();
		Host.Frames(2);
		Assert.Equal("interface", Host.scene);
		Assert.Same(Menu<LevelSelectMenu>(), BaseMenu.activeMenu);
	}

	[Fact]
	public void OfferAfterLossesShopAndFreeCoins()
	{
		Won(0, 10, 2000);
		WinLoseMenu.loseCount = 1;
		Finish(0, 11, 0, 0, false);
		WinLoseMenu result = Menu<WinLoseMenu>();
		ShopMenu shop = Menu<ShopMenu>();
		// The lost level has the tomato, not bought yet: the offer opens the shop at it.
		result.OpenLevelSelect();
		Wait("proposalMenu").Answer(true);
		Assert.Same(shop, BaseMenu.activeMenu);
		Assert.True(shop.shopPlantsTab.slots[1].description[0].gameObject.activeSelf);
		shop.ClickBackButton();
		result.OpenShop();
		Assert.Same(shop, BaseMenu.activeMenu);
		shop.ClickBackButton();
		// Free coins pay PAI_ADV.REWARD_COINS after a frame and show the amount with a plus sign.
		result.FreeCoins();
		Host.Frame();
		Assert.Equal(PAI_ADV.REWARD_COINS, Upgrade.GetCoins());
		Assert.Equal("+" + PAI_ADV.REWARD_COINS, Wait("waitMenu").text.text);
	}

	[Fact]
	public void AchievementsOneAfterAnother()
	{
		// Added damage makes a second achievement due with the first win; each back press moves to
		// the next, and the last closes the window onto the result.
		Upgrade.AddDamage();
		Finish(0, 0, 1200, 0, true);
		AchievementsNewWindow window = Menu<AchievementsNewWindow>();
		Assert.Same(window, BaseMenu.activePopupMenu);
		Assert.Equal("First harvest", window.caption.text);
		Host.Back();
		Host.Frame();
		Assert.Equal("Heavy hitter", window.caption.text);
		Host.Back();
		Host.Frame();
		Assert.Null(BaseMenu.activePopupMenu);
		Assert.Same(Menu<WinLoseMenu>(), BaseMenu.activeMenu);
	}

	[Fact]
	public void HotDealShownAndBought()
	{
		PlayerPrefs.SetString("DiscountNext", "0");
		// With the next deal due at once, StartNext starts one; its expiry is then rewritten and
		// saved.
		Discount.StartNext();
		// The deal started a while ago: 90 of its minutes are left, however fast the test runs.
		Discount[] started = Discount.list;
		started[0].expired = DateTime.UtcNow.AddMinutes(90.5);
		Discount.Save(started);
		Load("interface", 2);
		HotDealMenu deal = Menu<HotDealMenu>();
		Assert.Same(deal, BaseMenu.activePopupMenu);
		Assert.Equal(Discount.TYPE.COMPLETE, Discount.list[0].type);
		Assert.Equal(Text(TEXT_ID.DISCOUNT_COMPLETE), deal.caption.text);
		Assert.Equal("-50%", deal.discountValue.text);
		Assert.Equal(Discount.prices[1], deal.price.text);
		// The timer reads hours and minutes: 90 minutes show as 01:30.
		Assert.Equal("01:30", deal.timer.text);
		deal.Buy();
		Host.Frames(2);
		// The first buy is unanswered and fails; accepting the failure brings the deal back to the
		// front.
		Assert.Equal(Text(TEXT_ID.PROC_FAIL), Wait("waitMenu").caption.text);
		Wait("waitMenu").Answer(true);
		Assert.Same(deal, BaseMenu.activePopupMenu);
		deal.Buy();
		Pay(APvDZ_ITEM.DISCOUNT_COMPLETE);
		Assert.Same(Menu<SuccessMenu>(), BaseMenu.activePopupMenu);
		// The paid deal raises the sunflower to 2 and is removed from the list.
		Assert.Equal(2, Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER));
		Assert.Empty(Discount.list);
	}

	[Fact]
	public void AchievementsListAndAdsCounter()
	{
		for (int i = 0; i < 20; i++) Won(0, i, 1500);
		for (int i = 0; i < 10; i++) Won(1, i, 1500);
		Load("interface");
		AchievementsMenu menu = Menu<AchievementsMenu>();
		menu.OpenWithBack(Menu<MainMenu>());
		Host.Frame();
		AchievementsSlot first = menu.achievementsTab.slots[0], garden = menu.achievementsTab.slots[2];
		Assert.Equal("You won your first level.", first.description[0].text);
		Assert.True(first.icons[3].gameObject.activeSelf);
		// Only the first location's levels count for it.
		Assert.False(garden.icons[3].gameObject.activeSelf);
		// The garden goal counts 30 levels: 20 won fills 20/30 of its bar, and the 10 won in
		// location 1 add nothing.
		Assert.Equal(20f / 30, garden.icons[1].fillAmount, 3);
		garden.Foldout();
		Assert.True(garden.toDisable[0].activeSelf);
		Assert.False(first.toDisable[0].activeSelf);
		// Four ads leave the second ads button hidden and a fifth shows it.
		for (int i = 0; i < 4; i++) menu.ShowAds();
		Assert.False(menu.adsButtons[1].activeSelf);
		menu.ShowAds();
		Assert.True(menu.adsButtons[1].activeSelf);
		menu.ShowAds(0);
		Assert.Equal("Videos\n001", menu.adsButtons[1].GetComponentsInChildren<Text>(true)[0].text);
	}

	[Fact]
	public void QuitFromExitMenu()
	{
		Load("interface");
		Host.Back();
		Host.Frame();
		Assert.Same(Menu<ExitMenu>(), BaseMenu.activePopupMenu);
		Menu<ExitMenu>().Quit();
		Assert.True(Host.quitCalled);
	}
}
