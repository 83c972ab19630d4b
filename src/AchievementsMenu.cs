using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenu : BaseMenu
{
	public AchievementsTab achievementsTab; // tab with achievements
	public GameObject[] socialButtons;

	public GameObject[] adsButtons; // [0] - ads button, [1] - reset/video ads button, [2] - reset ads button

	// Use this for initialization
	public void Start()
	{
		achievementsTab.Init();

		// social buttons are used only with Game Center
		if (APvDZ_Platform.isGameCenter == false)
			foreach (var button in socialButtons)
				Destroy(button);


	}

	public void OnEnable()
	{
		achievementsTab.Setup();
		ResetAds();
	}

	public void PostFacebook(int value)
	{

	}

	public void PostTwitter(int value)
	{

	}

	public void OpenAchievements()
	{
		switch(APvDZ_Platform.current)
		{
#if UNITY_ANDROID
			case PLATFORM.GOOGLE_PLAY:
				if(PlayGameServices.isSignedIn() == false)
				{
					PAI_ADV.NoCBOnResume = true;
					PlayGameServices.authenticate();
				}
				else
				{
					PAI_ADV.NoCBOnResume = true;
					PlayGameServices.showAchievements();
				}
				break;

			case PLATFORM.AMAZON:
				if (AGSClient.IsServiceReady())
				{
					AGSAchievementsClient.ShowAchievementsOverlay();
				}
				break;
#endif
		}
	}

	public void OpenLeaderboards()
	{
		switch (APvDZ_Platform.current)
		{
#if UNITY_ANDROID
			case PLATFORM.GOOGLE_PLAY:
				if (PlayGameServices.isSignedIn() == false)
				{
					PlayGameServices.authenticate();
				}
				else
				{
					PAI_ADV.NoCBOnResume = true;
					PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID", GPGLeaderboardTimeScope.AllTime);
				}
				break;

			case PLATFORM.AMAZON:
				if (AGSClient.IsServiceReady())
				{
					AGSLeaderboardsClient.ShowLeaderboardsOverlay();
				}
				break;
#endif
		}
	}

	private int _clickCount;
	public void ShowAds()
	{
		if (--_clickCount > 0)
			return;
		adsButtons[0].SetActive(false);
		adsButtons[1].SetActive(true);
		adsButtons[2].SetActive(true);
	}

	public void ResetAds()
	{
		_clickCount = 5;
		adsButtons[0].SetActive(true);
		adsButtons[1].SetActive(false);
		adsButtons[2].SetActive(false);
	}

	public void ShowAds(int index)
	{
		Text counterText = adsButtons[index + 1].transform.GetChild(0).GetComponent<Text>();
		if (counterText != null)
		{
			var counterStr = counterText.text.Split('\n');
			counterText.text = counterStr[0] + '\n' + (int.Parse(counterStr[1]) + 1).ToString("000");
		}
	}
}
