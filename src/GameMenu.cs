using UnityEngine;

// The level's own menu; at the end of a level it shows the new achievements, then the result.
public class GameMenu : BaseMenu
{
	public AchievementsNewWindow achievementsNewWindow;
	public WinLoseMenu winLoseMenu;

	public void GameOver(bool win)
	{
		// AchievementsNewWindow calls back here after the last queued achievement.
		if (APvDZ_Progress.newAchievements.Count > 0)
		{
			achievementsNewWindow.Show(this);
			return;
		}
		winLoseMenu.Setup(win ? GameLogic.points : 0, GameLogic.coins, GameLogic.newHighScore);
		winLoseMenu.OpenWithBack(this);
	}

	// The level is the whole scene: back does not close it.
	public override void ClickBackButton()
	{
	}
}
