/*
 * Represents one row of the achievement list: the tab fills its UI references, and the row keeps
 * its achievement id in index. Pressing the row sends that id back to the tab through
 * foldoutCallbak. The post methods send the achievement to Facebook or Twitter, then update the
 * matching button, toDisable[2] for Facebook and toDisable[3] for Twitter, whose first child is
 * shown as a posted mark.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AchievementsSlot : MonoBehaviour
{
	public Text caption; // First string of description
	public Text[] description; // Achievement description lines
	public Image back; // Obscure picture for locked achievement
	public GameObject[] toDisable; // Disable/Enable when slot unfoldout/foldout [0...1] - description and "how to get" fields, rest - "post" buttons

	public Image[] icons; // 0 - icon, 1 - fillBar0, 2 - fillBar1, 3 - icon bounds

	public Image foldout;

	// Setted from outside script
	public int index; // Achievement id
	/// <summary>
	/// Assigned by AchievementsTab.Init; it must be set before Foldout is called.
	/// </summary>
	public System.Action<int> foldoutCallbak; // Call when pointer down on this slot

	public void Foldout()
	{
		foldoutCallbak(index);
	}

	public void PostFacebook()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// The offline message goes through the main menu's wait menu and is shown over
			// whichever menu is active.
			MenuController.GetMenu<MainMenu>(0).waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, BaseMenu.activeMenu, (result) => { });
			return;
		}
		ACHIEVEMENT achID = (ACHIEVEMENT)index;
		var popUp = AchievementDesc.list[index].description[(int)Localization_APvDZ.language].Split('\n');
		string desc = LocalizedTexts.GetValue(TEXT_ID.SOCIAL_DONE);
		desc = desc + " " + popUp[1];
		if (!string.IsNullOrEmpty(popUp[2]))
			desc = desc + " " + popUp[2];
		desc += "\nin \"Zombie Harvest\"\n#zombieharvest";
		// The button stays disabled while an accepted request is pending; the callback enables it
		// again only on failure and shows the posted mark on success.
		if (RequestsServer.Instance.FaceBookWallPost(desc, APvDZ_Platform.social_link[2] + APvDZ_Progress.GetAchievementFileName((ACHIEVEMENT)index) + ".png", APvDZ_Platform.social_link[1], (res) =>
			{
				if (res)
					APvDZ_Progress.PostFacebook(achID);
				// The reply can arrive after the slot was destroyed; Unity's overloaded comparison
				// makes this check false then, so the UI is not touched.
				if (this != null)
				{
					toDisable[2].GetComponent<ButtonOnlyLeft>().interactable = !res;
					toDisable[2].transform.GetChild(0).gameObject.SetActive(res);
				}
			}))
			toDisable[2].GetComponent<ButtonOnlyLeft>().interactable = false;
	}

	public void PostTwitter()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MenuController.GetMenu<MainMenu>(0).waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, BaseMenu.activeMenu, (result) => { });
			return;
		}
		ACHIEVEMENT achID = (ACHIEVEMENT)index;
		var popUp = AchievementDesc.list[index].description[(int)Localization_APvDZ.language].Split('\n');
		string desc = LocalizedTexts.GetValue(TEXT_ID.SOCIAL_DONE);
		desc = desc + " " + popUp[1];
		if (!string.IsNullOrEmpty(popUp[2]))
			desc = desc + " " + popUp[2];
		desc += "\n#ZombieHarvest";
		if (RequestsServer.Instance.TwitterWallPost(desc, APvDZ_Progress.GetAchievementFileName((ACHIEVEMENT)index) + ".png", APvDZ_Platform.social_link[0], (res) =>
			{
				if (res)
					APvDZ_Progress.PostTwitter(achID);
				if (this != null)
				{
					// This is the same handling as the Facebook reply, applied to the Twitter
					// button toDisable[3].
					toDisable[3].GetComponent<ButtonOnlyLeft>().interactable = !res;
					toDisable[3].transform.GetChild(0).gameObject.SetActive(res);
				}
			}))
			toDisable[3].GetComponent<ButtonOnlyLeft>().interactable = false;
	}
}
