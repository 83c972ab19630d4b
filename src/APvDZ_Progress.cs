using System;
using System.Collections.Generic;
using UnityEngine;

// Best points per level and the achievements, kept in PlayerPrefs.
public static class APvDZ_Progress
{
	// Achievements earned and not shown yet, oldest first.
	public static List<int> newAchievements = new List<int>();

	// What each achievement counts, and how much of it earns the achievement (ACHIEVEMENT order).
	static int[] goals = { 1, 10, 30, 50, 10, 1, 7, 1 };

	public static int GetLevelPoints(int location, int level)
	{
		if (location < 0 || location > 2 || level < 0 || level > 29)
			return 0;
		return PlayerPrefs.GetInt("Points" + location + "_" + level, 0);
	}

	// Records the level's points if they beat the best; true when they did.
	public static bool SetLevelPoints(int location, int level, int points)
	{
		if (points <= GetLevelPoints(location, level))
			return false;
		PlayerPrefs.SetInt("Points" + location + "_" + level, points);
		UpdateAchievements();
		return true;
	}

	public static int GetLevelStars(int location, int level)
	{
		int points = GetLevelPoints(location, level);
		int stars = 0;
		while (points > 0 && stars < 3 && points >= CONST.STAR_PRICE[location, level, stars])
			stars++;
		return stars;
	}

	public static int GetStarCount()
	{
		int count = 0;
		for (int i = 0; i < 90; i++)
			count += GetLevelStars(i / 30, i % 30);
		return count;
	}

	public static float GetAchievementProgress(int achievement)
	{
		int count = 0;
		switch ((ACHIEVEMENT)achievement)
		{
			case ACHIEVEMENT.FIFTY_STARS:
				count = GetStarCount();
				break;
			case ACHIEVEMENT.MAX_PLANT:
			case ACHIEVEMENT.ALL_PLANTS:
				for (int i = 0; i < 7; i++)
					count += Upgrade.GetValue((UPGRADE_ENTITY)i) == 2 ? 1 : 0;
				break;
			case ACHIEVEMENT.MORE_DAMAGE:
				count = Upgrade.IsAddDamage() ? 1 : 0;
				break;
			case ACHIEVEMENT.TEN_PERFECT:
				for (int i = 0; i < 90; i++)
					count += GetLevelStars(i / 30, i % 30) == 3 ? 1 : 0;
				break;
			default:
				// Won levels: of the first location only for its achievement, else of all three.
				int levels = (ACHIEVEMENT)achievement == ACHIEVEMENT.FIRST_LOCATION ? 30 : 90;
				for (int i = 0; i < levels; i++)
					count += GetLevelPoints(i / 30, i % 30) > 0 ? 1 : 0;
				break;
		}
		return Math.Min(100f, 100f * count / goals[achievement]);
	}

	// Queues each achievement that has just reached 100%.
	public static void UpdateAchievements()
	{
		for (int i = 0; i < goals.Length; i++)
		{
			if (GetAchievementProgress(i) >= 100 && !PlayerPrefs.HasKey("Achievement" + i))
			{
				PlayerPrefs.SetInt("Achievement" + i, 1);
				newAchievements.Add(i);
			}
		}
	}

	public static bool WasPostedFacebook(ACHIEVEMENT achievement)
	{
		return PlayerPrefs.HasKey("PostedFB" + (int)achievement);
	}

	public static bool WasPostedTwitter(ACHIEVEMENT achievement)
	{
		return PlayerPrefs.HasKey("PostedTW" + (int)achievement);
	}

	public static void PostFacebook(ACHIEVEMENT achievement)
	{
		PlayerPrefs.SetInt("PostedFB" + (int)achievement, 1);
	}

	public static void PostTwitter(ACHIEVEMENT achievement)
	{
		PlayerPrefs.SetInt("PostedTW" + (int)achievement, 1);
	}

	public static string GetAchievementFileName(ACHIEVEMENT achievement)
	{
		return "achievement_" + achievement.ToString().ToLower();
	}
}
