using System;

// Prices, counts and timers of the game.
public static class CONST
{
	// Points for 1, 2 and 3 stars per location and level.
	public static float[,,] STAR_PRICE;
	public static float STAR_TRESHOLD = 0.2f;

	// [level * 8 + plant] is the price of the plant's next level; [7] all plants to level 2, [15] more damage.
	public static int[] PRICE_PLANT = { 500, 300, 400, 600, 800, 1000, 1200, 15000, 1500, 1000, 1200, 1800, 2400, 3000, 3600, 8000 };
	// Powerup offers 0..6; [8] unlocks the next location.
	public static int[] PRICE_SPEC = { 500, 1200, 500, 1200, 500, 1200, 2000, 0, 5000 };
	// Coins in coin pack i (store item i).
	public static int[] PRICE_COINS = { 1000, 3000, 7000, 15000, 40000 };
	// Medals in medal pack k (store item 18 + k).
	public static int[] MEDAL_PRICE = { 5, 12, 30 };
	// [powerup * 7 + offer]: how many of powerup 0..2 each offer gives.
	public static int[] POWERUP_ADD_COUNT = {
		0, 0, 0, 0, 3, 8, 3,
		0, 0, 3, 8, 0, 0, 3,
		3, 8, 0, 0, 0, 0, 3 };
	// Stars that open each location.
	public static int[] LOCATION_START_PRICE = { 0, 45, 120, 200 };
	// [plant]: the level (location * 30 + level) after which its temporary upgrade is offered.
	public static int[] TEMP_UPGRADE_LEVEL = { 14, 6, 11, 33, 38, 43, 63 };
	// Days after leaving the game for each come-back reminder.
	public static int[] NOTIFICATION_PERIOD = { 1, 3, 7 };
	public static int[] DISCOUNT_PACK_POWERUP_COUNT = { 3, 5, 5 };
	// Seconds to decide on a continue.
	public static float ADDITIONAL_LIFE_TIME = 5f;
	public static int MAX_LIFE_COUNT = 5;
	// Minutes for one life to come back.
	public static double LIFE_TIME = 30;
	// Hours between hot deals, and how long one lasts.
	public static double DISCOUNT_PERIOD = 24;
	public static double DISCOUNT_TIME = 12;

	// Levels (location * 30 + level) where each boss is beaten or leaves, in BOSS_TYPE order.
	static int[][] BOSS_DIE = { new int[] { 9 }, new int[] { 29 }, new int[] { 59 }, new int[] { 74 }, new int[] { 89 } };
	static int[][] BOSS_RETIRE = { new int[0], new int[] { 19 }, new int[] { 44 }, new int[] { 64 }, new int[] { 84 } };

	static CONST()
	{
		STAR_PRICE = new float[3, 30, 3];
		for (int i = 0; i < 90; i++)
		{
			float first = 1000 + 100 * i;
			STAR_PRICE[i / 30, i % 30, 0] = first;
			STAR_PRICE[i / 30, i % 30, 1] = first * 1.5f;
			STAR_PRICE[i / 30, i % 30, 2] = first * 2;
		}
	}

	public static bool MUST_BOSS_DIE(BOSS_TYPE boss, int location, int level)
	{
		return location < 3 && Array.IndexOf(BOSS_DIE[(int)boss], location * 30 + level) >= 0;
	}

	public static bool MUST_BOSS_RETIRE(BOSS_TYPE boss, int location, int level)
	{
		return location < 3 && Array.IndexOf(BOSS_RETIRE[(int)boss], location * 30 + level) >= 0;
	}
}
