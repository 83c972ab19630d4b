/*
 * Shows newly earned achievements one at a time by draining the shared
 * APvDZ_Progress.newAchievements queue, and lets the player post the shown one to Facebook or
 * Twitter. Show takes the id at the head of the queue, fills the caption, description and icon
 * from the localized description text, and opens over the given back menu. The back button keeps
 * calling Show with the same back menu until the queue is empty, then hides the window and calls
 * GameOver(true) on that back menu. The post methods build a message from the shown achievement's
 * text and record success through progress callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsNewWindow : BaseMenu
{
	public Sprite[] achievementSprites;

	public Image icon; // Icon with achievement
	public Text caption; // Text with achievement caption
	public Text description; // Text with achievement description

	public ButtonOnlyLeft[] postButtons; // [0] - Facebook, [1] - Twitter


	public WaitMenu waitMenu;

	/// <summary>
	/// Id of the achievement on screen; -1 until Show runs, and both post methods read it.
	/// </summary>
	private int _achievement = -1;

	public void Show(BaseMenu backMenu)
	{
		// Show needs at least one queued id; removing it means each achievement pops up only once.
		_achievement = APvDZ_Progress.newAchievements[0];
		APvDZ_Progress.newAchievements.RemoveAt(0);

		var achDesc = AchievementDesc.list[_achievement];
		var popUp = achDesc.description[(int)Localization_APvDZ.language].Split('\n');

		caption.text = popUp[0];
		if(popUp.Length > 3)
			description.text = popUp[3] + "\n" + popUp[4];
		else
			description.text = popUp[1] + "\n" + popUp[2];
		icon.sprite = achievementSprites[_achievement];
		OpenWithBack(backMenu);
		// Re-enabled on every Show because an accepted post request on an earlier popup leaves its
		// button disabled.
		postButtons[0].interactable = postButtons[1].interactable = true;

		if(APvDZ_Platform.social_link == null)
		{
			postButtons[0].gameObject.SetActive(false);
			postButtons[1].gameObject.SetActive(false);
		}
	}

	public override void ClickBackButton()
	{
		// Passing the stored _backMenu keeps every chained popup returning to the same menu.
		if (APvDZ_Progress.newAchievements.Count > 0)
			Show(_backMenu);
		else
		{
			// Hides first, then hands control back; the cast requires the back menu to be a
			// GameMenu.
			SetActive(false);
			((GameMenu)_backMenu).GameOver(true);
		}
	}

	public void PostFacebook()
	{
		// With no network a message is shown and no request is made.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, this, (result) => { });
			return;
		}
		ACHIEVEMENT achID = (ACHIEVEMENT)_achievement;
		var popUp = AchievementDesc.list[_achievement].description[(int)Localization_APvDZ.language].Split('\n');
		string desc = LocalizedTexts.GetValue(TEXT_ID.SOCIAL_DONE);
		desc = desc + " " + popUp[1];
		if(!string.IsNullOrEmpty(popUp[2]))
			desc = desc + " " + popUp[2];
		desc += "\nin \"Zombie Harvest\"\n#zombieharvest";
		// The image path is social_link[2] followed by the achievement file name and ".png"; the
		// button is disabled only when the request is accepted, and the post is recorded only when
		// the callback reports success.
		if(RequestsServer.Instance.FaceBookWallPost(desc, APvDZ_Platform.social_link[2] + APvDZ_Progress.GetAchievementFileName(achID) + ".png", APvDZ_Platform.social_link[1], (res) =>
			{
				if (res)
					APvDZ_Progress.PostFacebook(achID);
			}))
			postButtons[0].interactable = false;
	}

	public void PostTwitter()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, this, (result) => { });
			return;
		}
		ACHIEVEMENT achID = (ACHIEVEMENT)_achievement;
		var popUp = AchievementDesc.list[_achievement].description[(int)Localization_APvDZ.language].Split('\n');
		string desc = LocalizedTexts.GetValue(TEXT_ID.SOCIAL_DONE);
		desc = desc + " " + popUp[1];
		if (!string.IsNullOrEmpty(popUp[2]))
			desc = desc + " " + popUp[2];
		desc += "\n#ZombieHarvest";
		// Unlike the Facebook post, only the bare file name is sent, together with social_link[0].
		if (RequestsServer.Instance.TwitterWallPost(desc, APvDZ_Progress.GetAchievementFileName(achID) + ".png", APvDZ_Platform.social_link[0], (res) =>
			{
				if (res)
					APvDZ_Progress.PostTwitter(achID);
			}))
			postButtons[1].interactable = false;
	}
}
