using UnityEngine;

// The level in play and its end. The level's play itself is not part of these files: whoever plays it
// (the host or a test) sets points and coins before calling GameOver.
public static class GameLogic
{
	public static int locationNumber;
	public static int levelNumber;
	public static bool isEnd;
	public static bool isLose;
	// The finished level's points and coins; GameOver counts them and GameMenu shows them.
	public static int points;
	public static int coins;
	public static bool newHighScore;

	// Three plant kinds per level (GameLevel.PLANT numbers), 30 levels per location.
	static string[] levels = {
		"832 321 218 183 832 321 218 183 832 321 218 183 832 321 218 183 832 321 218 183 832 321 218 183 832 321 218 183 832 321",
		"814 146 463 638 381 814 146 463 638 381 814 146 463 638 381 814 146 463 638 381 814 146 463 638 381 814 146 463 638 381",
		"856 564 641 412 123 238 385 856 564 641 412 123 238 385 856 564 641 412 123 238 385 856 564 641 412 123 238 385 856 564" };

	public static int levelLocationNumber
	{
		get
		{
			return locationNumber * 30 + levelNumber;
		}
	}

	public static void SetLevelLocationNumber(int level, int location)
	{
		levelNumber = level;
		locationNumber = location;
	}

	public static GameLevel GetLevel(int location, int level)
	{
		string kinds = levels[location].Split(' ')[level];
		return new GameLevel((GameLevel.PLANT)(kinds[0] - '0'), (GameLevel.PLANT)(kinds[1] - '0'), (GameLevel.PLANT)(kinds[2] - '0'));
	}

	public static void Pause()
	{
		Time.timeScale = 0;
	}

	public static void UnPause()
	{
		Time.timeScale = 1;
	}

	// A life is spent and the level starts over; the bool is not used.
	public static void PreStartLevel(bool notUsed)
	{
		Upgrade.SpendLife();
		isEnd = false;
		isLose = false;
		points = 0;
		coins = 0;
		newHighScore = false;
		UnPause();
	}

	// The lost level goes on with one more life.
	public static void ContinueAfterGameOver()
	{
		isEnd = false;
		isLose = false;
		UnPause();
	}

	// Upgrades bought during a level count toward the achievements at once.
	public static void AfterUpgrade()
	{
		APvDZ_Progress.UpdateAchievements();
	}

	public static void GameOver(bool win)
	{
		isEnd = true;
		isLose = !win;
		if (win)
		{
			WinLoseMenu.winCount++;
			// Only a first pass moves the avatar on the map.
			if (APvDZ_Progress.GetLevelPoints(locationNumber, levelNumber) == 0)
				LevelSelectMenu.needMove = true;
			newHighScore = APvDZ_Progress.SetLevelPoints(locationNumber, levelNumber, points);
		}
		else
		{
			WinLoseMenu.loseCount++;
			points = 0;
			newHighScore = false;
		}
		if (Upgrade.doubleCoins)
			coins *= 2;
		Upgrade.AddCoins(coins);
		GameMenu menu = MenuController.GetMenu<GameMenu>();
		if (menu != null)
			menu.GameOver(win);
	}
}
