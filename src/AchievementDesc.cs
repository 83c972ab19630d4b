// The achievements in ACHIEVEMENT order, five lines each: caption, how to get it (two lines, the second may
// be empty), and the text shown once earned (two lines).
public class AchievementDesc
{
	public string[] description;

	public static AchievementDesc[] list = {
		new AchievementDesc("First harvest\nWin a level.\n\nYou won your first level.\nThe zombies remember."),
		new AchievementDesc("Gardener\nWin 10 levels.\n\nTen levels won.\nThe garden grows."),
		new AchievementDesc("Garden cleared\nWin all 30 levels\nof the first location.\nThe first location is free.\nOn to the next!"),
		new AchievementDesc("Star collector\nCollect 50 stars.\n\nFifty stars collected.\nThey shine on your plants."),
		new AchievementDesc("Perfectionist\nGet 3 stars\non 10 levels.\nTen perfect levels.\nNothing left to improve."),
		new AchievementDesc("Grown up\nUpgrade a plant\nto level 3.\nA plant at its best.\nThe zombies worry."),
		new AchievementDesc("Master gardener\nUpgrade every plant\nto level 3.\nEvery plant at its best.\nThe zombies run."),
		new AchievementDesc("Heavy hitter\nBuy more damage.\n\nYour plants hit harder.\nThe zombies feel it.")
	};

	AchievementDesc(string text)
	{
		description = new string[] { text };
	}
}
