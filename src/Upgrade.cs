using System;
using UnityEngine;

// The player's coins, medals, lives, powerups, plant levels and open locations, kept in PlayerPrefs.
public static class Upgrade
{
	public static event Action<int> onChangeCoins;
	public static event Action<int> onChangeMedals;

	public static int GetCoins()
	{
		return PlayerPrefs.GetInt("Coins", 0);
	}

	public static void AddCoins(int count)
	{
		PlayerPrefs.SetInt("Coins", GetCoins() + count);
		if (onChangeCoins != null)
			onChangeCoins(GetCoins());
	}

	public static bool SpendCoins(int count)
	{
		if (GetCoins() < count)
			return false;
		AddCoins(-count);
		return true;
	}

	public static int GetMedals()
	{
		return PlayerPrefs.GetInt("Medals", 0);
	}

	public static void AddMedals(int count)
	{
		PlayerPrefs.SetInt("Medals", GetMedals() + count);
		if (onChangeMedals != null)
			onChangeMedals(GetMedals());
	}

	public static bool SpendMedals(int count)
	{
		if (GetMedals() < count)
			return false;
		AddMedals(-count);
		return true;
	}

	public static bool doubleCoins
	{
		get
		{
			return PlayerPrefs.GetInt("DoubleCoins", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("DoubleCoins", value ? 1 : 0);
		}
	}

	// Lives: one comes back every CONST.LIFE_TIME minutes; all are back at maxLifesTime (UTC).
	public static DateTime maxLifesTime
	{
		get
		{
			return new DateTime(long.Parse(PlayerPrefs.GetString("LifesTime", "0")), DateTimeKind.Utc);
		}
		private set
		{
			PlayerPrefs.SetString("LifesTime", value.Ticks.ToString());
		}
	}

	public static int GetLifes()
	{
		double missing = Math.Ceiling((maxLifesTime - DateTime.UtcNow).TotalMinutes / CONST.LIFE_TIME);
		return CONST.MAX_LIFE_COUNT - (int)Math.Max(0, Math.Min(CONST.MAX_LIFE_COUNT, missing));
	}

	public static void SpendLife()
	{
		DateTime from = maxLifesTime > DateTime.UtcNow ? maxLifesTime : DateTime.UtcNow;
		maxLifesTime = from.AddMinutes(CONST.LIFE_TIME);
	}

	// Gives lives back (friends invited). The callers never say what the bool means; it is not used.
	public static void UnSpendLife(int count, bool notUsed)
	{
		if (maxLifesTime > DateTime.UtcNow)
			maxLifesTime = maxLifesTime.AddMinutes(-count * CONST.LIFE_TIME);
	}

	public static void SetMaxLifes()
	{
		maxLifesTime = DateTime.UtcNow;
	}

	// Powerups 0..2 owned.
	public static int GetSpec(int spec)
	{
		return PlayerPrefs.GetInt("Spec" + spec, 0);
	}

	public static void AddSpec(int spec, int count)
	{
		PlayerPrefs.SetInt("Spec" + spec, GetSpec(spec) + count);
	}

	// A plant's level, 0..2.
	public static int GetValue(UPGRADE_ENTITY plant)
	{
		return PlayerPrefs.GetInt("Plant" + (int)plant, 0);
	}

	public static void SetValue(UPGRADE_ENTITY plant, int level)
	{
		PlayerPrefs.SetInt("Plant" + (int)plant, level);
	}

	public static void AddDamage()
	{
		PlayerPrefs.SetInt("Damage", 1);
	}

	public static bool IsAddDamage()
	{
		return PlayerPrefs.GetInt("Damage", 0) == 1;
	}

	// Location 0 is always open.
	public static bool WasLocationUnlocked(int location)
	{
		return location <= PlayerPrefs.GetInt("Location", 0);
	}

	// Opens the next location and returns it; the bool (always true) is not used.
	public static int UnlockNextLocation(bool notUsed)
	{
		int location = Math.Min(PlayerPrefs.GetInt("Location", 0) + 1, 3);
		PlayerPrefs.SetInt("Location", location);
		return location;
	}

	// A location with a played level counts as open.
	public static void CheckUnlock()
	{
		for (int i = 1; i < 3; i++)
			if (APvDZ_Progress.GetLevelPoints(i, 0) > 0 && !WasLocationUnlocked(i))
				PlayerPrefs.SetInt("Location", i);
	}

	// Deals on the sales tab: the hot deals, and the all-plants offer while a plant is below level 2.
	public static int GetSaleCount()
	{
		int count = Discount.list.Length;
		for (int i = 0; i < 7; i++)
			if (GetValue((UPGRADE_ENTITY)i) < 2)
				return count + 1;
		return count;
	}

	// Plant upgrades and more damage that the coins pay for.
	public static int GetShopEnabledPlantCount(int coins)
	{
		int count = 0;
		for (int i = 0; i < 7; i++)
		{
			int level = GetValue((UPGRADE_ENTITY)i);
			if (level < 2 && CONST.PRICE_PLANT[level * 8 + i] <= coins)
				count++;
		}
		if (!IsAddDamage() && CONST.PRICE_PLANT[15] <= coins)
			count++;
		return count;
	}

	// Powerup offers that the coins pay for.
	public static int GetShopEnabledSpecCount(int coins)
	{
		int count = 0;
		for (int i = 0; i < 7; i++)
			if (CONST.PRICE_SPEC[i] <= coins)
				count++;
		return count;
	}

	// Wipes all progress.
	public static void Reset()
	{
		PlayerPrefs.DeleteAll();
		APvDZ_Progress.newAchievements.Clear();
		Discount.Save(new Discount[0]);
		AddCoins(0);
		AddMedals(0);
	}
}
