using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's state and data (issue 3): Upgrade, APvDZ_Progress, GameLogic and Discount over PlayerPrefs.
public class StateTests
{
	public StateTests()
	{
		Host.Reset();
		PlayerPrefs.path = NewPath();
		APvDZ_Progress.newAchievements.Clear();
		LevelSelectMenu.needMove = false;
		GameLogic.SetLevelLocationNumber(0, 0);
	}

	static string NewPath()
	{
		return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	}

	[Fact]
	public void SpendingIsRefusedWhenShortAndEventsCarryTheNewBalance()
	{
		var coins = new List<int>();
		var medals = new List<int>();
		Action<int> onCoins = coins.Add, onMedals = medals.Add;
		Upgrade.onChangeCoins += onCoins;
		Upgrade.onChangeMedals += onMedals;
		try
		{
			Upgrade.AddCoins(100);
			Assert.False(Upgrade.SpendCoins(150));
			Assert.True(Upgrade.SpendCoins(40));
			Upgrade.AddMedals(1);
			Assert.False(Upgrade.SpendMedals(2));
			Assert.True(Upgrade.SpendMedals(1));
		}
		finally
		{
			Upgrade.onChangeCoins -= onCoins;
			Upgrade.onChangeMedals -= onMedals;
		}
		Assert.Equal(new[] { 100, 60 }, coins);
		Assert.Equal(new[] { 1, 0 }, medals);
		Assert.Equal(60, Upgrade.GetCoins());
	}

	[Fact]
	public void ProgressIsKeptAcrossAReloadOfThePlayerPrefsFile()
	{
		int points = (int)CONST.STAR_PRICE[0, 3, 1];
		Assert.True(APvDZ_Progress.SetLevelPoints(0, 3, points));
		Assert.False(APvDZ_Progress.SetLevelPoints(0, 3, points));
		Upgrade.AddCoins(250);
		Upgrade.SetValue(UPGRADE_ENTITY.PEAS, 1);
		Upgrade.UnlockNextLocation(true);
		Upgrade.doubleCoins = true;

		string path = PlayerPrefs.path;
		PlayerPrefs.path = NewPath();
		Assert.Equal(0, Upgrade.GetCoins());
		PlayerPrefs.path = path;

		Assert.Equal(points, APvDZ_Progress.GetLevelPoints(0, 3));
		Assert.Equal(2, APvDZ_Progress.GetLevelStars(0, 3));
		Assert.Equal(250, Upgrade.GetCoins());
		Assert.Equal(1, Upgrade.GetValue(UPGRADE_ENTITY.PEAS));
		Assert.True(Upgrade.WasLocationUnlocked(1));
		Assert.True(Upgrade.doubleCoins);
	}

	[Fact]
	public void StarCountLocationUnlockAndShopCounts()
	{
		for (int level = 0; level < 3; level++)
			APvDZ_Progress.SetLevelPoints(0, level, (int)CONST.STAR_PRICE[0, level, 2]);
		APvDZ_Progress.SetLevelPoints(0, 3, (int)CONST.STAR_PRICE[0, 3, 0]);
		Assert.Equal(10, APvDZ_Progress.GetStarCount());
		APvDZ_Progress.SetLevelPoints(3, 0, 500);
		Assert.Equal(0, APvDZ_Progress.GetLevelPoints(3, 0));

		Assert.True(Upgrade.WasLocationUnlocked(0));
		Assert.False(Upgrade.WasLocationUnlocked(1));
		Assert.Equal(1, Upgrade.UnlockNextLocation(true));
		Assert.True(Upgrade.WasLocationUnlocked(1));
		Assert.False(Upgrade.WasLocationUnlocked(2));
		APvDZ_Progress.SetLevelPoints(2, 0, 10);
		Upgrade.CheckUnlock();
		Assert.True(Upgrade.WasLocationUnlocked(2));

		// 400 coins pay for the tomato (300) and the pumpkin (400); 500 for the three small powerup offers.
		// A plant at level 2 and the damage once bought are not offered any more.
		Assert.Equal(2, Upgrade.GetShopEnabledPlantCount(400));
		Upgrade.SetValue(UPGRADE_ENTITY.TOMATO, 2);
		Assert.Equal(1, Upgrade.GetShopEnabledPlantCount(400));
		Upgrade.AddDamage();
		Assert.Equal(6, Upgrade.GetShopEnabledPlantCount(8000));
		Assert.Equal(3, Upgrade.GetShopEnabledSpecCount(500));
	}

	[Fact]
	public void GameOverCountsTheLossAndRecordsTheWin()
	{
		GameLogic.SetLevelLocationNumber(4, 0);
		GameLogic.points = 500;
		GameLogic.coins = 30;
		GameLogic.GameOver(false);
		Assert.True(GameLogic.isEnd && GameLogic.isLose);
		Assert.Equal(1, WinLoseMenu.loseCount);
		Assert.Equal(0, APvDZ_Progress.GetLevelPoints(0, 4));
		Assert.False(LevelSelectMenu.needMove);
		Assert.Equal(30, Upgrade.GetCoins());

		GameLogic.PreStartLevel(false);
		Assert.False(GameLogic.isEnd);
		Upgrade.doubleCoins = true;
		GameLogic.points = (int)CONST.STAR_PRICE[0, 4, 2];
		GameLogic.coins = 30;
		GameLogic.GameOver(true);
		Assert.False(GameLogic.isLose);
		Assert.Equal(1, WinLoseMenu.winCount);
		Assert.Equal(3, APvDZ_Progress.GetLevelStars(0, 4));
		Assert.True(GameLogic.newHighScore && LevelSelectMenu.needMove);
		Assert.Equal(90, Upgrade.GetCoins());
		Assert.Equal(new[] { (int)ACHIEVEMENT.FIRST_WIN }, APvDZ_Progress.newAchievements);

		// A replay with fewer points keeps the best and earns nothing new.
		LevelSelectMenu.needMove = false;
		GameLogic.points = 10;
		GameLogic.GameOver(true);
		Assert.False(GameLogic.newHighScore || LevelSelectMenu.needMove);
		Assert.Single(APvDZ_Progress.newAchievements);
	}

	[Fact]
	public void LivesAreSpentAndComeBackOverTime()
	{
		for (int i = 0; i < CONST.MAX_LIFE_COUNT + 1; i++)
			GameLogic.PreStartLevel(true);
		Assert.Equal(0, Upgrade.GetLifes());
		Upgrade.UnSpendLife(CONST.MAX_LIFE_COUNT - 1, false);
		Assert.Equal(CONST.MAX_LIFE_COUNT - 2, Upgrade.GetLifes());

		// Half a life's time after the first came back, two are still missing.
		PlayerPrefs.SetString("LifesTime", DateTime.UtcNow.AddMinutes(CONST.LIFE_TIME * 1.5).Ticks.ToString());
		Assert.Equal(CONST.MAX_LIFE_COUNT - 2, Upgrade.GetLifes());
		Upgrade.SetMaxLifes();
		Assert.Equal(CONST.MAX_LIFE_COUNT, Upgrade.GetLifes());
	}

	[Fact]
	public void ADealStartsExpiresAndIsUsed()
	{
		Discount[] seen = null;
		Action<Discount[]> onChange = d => seen = d;
		Discount.onChange += onChange;
		double time = CONST.DISCOUNT_TIME;
		try
		{
			Discount.StartNext();
			Assert.Empty(Discount.list);
			PlayerPrefs.SetString("DiscountNext", "0");
			Discount.StartNext();
			Discount.StartNext();
			Discount deal = Assert.Single(Discount.list);
			Assert.True(Discount.isNew);
			Assert.Single(seen);
			// No plant is at level 1 yet, so the first deal is the complete upgrade of the first plant.
			Assert.Equal(Discount.TYPE.COMPLETE, deal.type);
			Assert.Equal((int)UPGRADE_ENTITY.SUNFLOWER, deal.slots[0].description);
			deal.Use();
			Assert.Equal(2, Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER));
			Assert.Empty(seen);
			Assert.Empty(Discount.list);

			// At most two at once; a deal drops out when its plant was upgraded elsewhere, or when it expires.
			for (int i = 0; i < 3; i++)
			{
				PlayerPrefs.SetString("DiscountNext", "0");
				Discount.StartNext();
			}
			Assert.Equal(2, Discount.list.Length);
			Assert.Equal((int)UPGRADE_ENTITY.TOMATO, Discount.list[0].slots[0].description);
			Upgrade.SetValue(UPGRADE_ENTITY.TOMATO, 1);
			Discount.RemoveUnavailable();
			Assert.Equal(Discount.TYPE.GROUP, Assert.Single(seen).type);

			CONST.DISCOUNT_TIME = 0.00001;
			PlayerPrefs.SetString("DiscountNext", "0");
			Discount.StartNext();
			Assert.Equal(2, Discount.list.Length);
			Thread.Sleep(100);
			Discount.RemoveUnavailable();
			Assert.Equal(Discount.TYPE.GROUP, Assert.Single(seen).type);
		}
		finally
		{
			Discount.onChange -= onChange;
			CONST.DISCOUNT_TIME = time;
		}
	}
}
