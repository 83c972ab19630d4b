/*
 * Sets up the briefing for one level, numbered location * 30 + level, and refreshes the friends'
 * scores only while that panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BriefingMenu : BaseMenu
{
	public Text caption;
	public Text points;
	public FBMenu fbMenu; // the friends' scores for the level

	public void Setup(int levelLocationNumber)
	{
		GameLogic.SetLevelLocationNumber(levelLocationNumber % 30, levelLocationNumber / 30);
		// For example, number 31 is level 1 of location 1, and the caption ends in 32.
		caption.text = LocalizedTexts.GetValue(TEXT_ID.WIN_LOSE_HEADER).Split('\n')[0] + (levelLocationNumber + 1);
		points.text = APvDZ_Progress.GetLevelPoints(levelLocationNumber / 30, levelLocationNumber % 30).ToString();
		if (fbMenu.gameObject.activeInHierarchy)
			fbMenu.OnEnable();
	}
}
