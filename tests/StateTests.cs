using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's state and data: Upgrade, APvDZ_Progress, GameLogic and Discount over PlayerPrefs.
public class StateTests
{
	public StateTests()
	{
		NewGame();
	}

	// A new player in a fresh engine: also the start of each job test.
	internal static void NewGame()
	{
		Host.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		APvDZ_Progress.newAchievements.Clear();
		LevelSelectMenu.needMove = false;
		GameLogic.SetLevelLocationNumber(0, 0);
	}

	[Fact]
	public void GameOverRecordsOnlyABetterWin()
	{
		GameLogic.SetLevelLocationNumber(4, 0);
		GameLogic.points = 500;
		GameLogic.coins = 30;
		GameLogic.GameOver(false);
		Assert.Equal(0, APvDZ_Progress.GetLevelPoints(0, 4));
		Assert.False(LevelSelectMenu.needMove);
		Assert.Equal(30, Upgrade.GetCoins());

		// A replay with fewer points keeps the best and does not walk on.
		APvDZ_Progress.SetLevelPoints(0, 4, 1000);
		GameLogic.PreStartLevel(false);
		GameLogic.points = 10;
		GameLogic.GameOver(true);
		Assert.False(GameLogic.newHighScore || LevelSelectMenu.needMove);
		Assert.Equal(1000, APvDZ_Progress.GetLevelPoints(0, 4));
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
