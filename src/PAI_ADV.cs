using System.Collections;
using UnityEngine;

// The game's adverts: interstitials, and rewarded videos that add coins.
public class PAI_ADV : Singleton<PAI_ADV>
{
	public enum Adv_Type
	{
		FreeCoins_shop,
		FreeCoins_Game,
		Faillevel,
		Restartlevel
	}

	public const int REWARD_COINS = 100;

	// Set before the game leaves on purpose (a purchase, an overlay): the next resume shows no advert.
	public static bool NoCBOnResume;
	public static WaitMenu _waitmenu;

	private bool _rewarded;

	public override void Init()
	{
		Vungle.onAdFinishedEvent += OnAdFinished;
	}

	public override void Cleanup()
	{
		Vungle.onAdFinishedEvent -= OnAdFinished;
	}

	public static void ShowAdv(Adv_Type type)
	{
		if (!Vungle.isAdvertAvailable())
			return;
		Instance._rewarded = type == Adv_Type.FreeCoins_shop || type == Adv_Type.FreeCoins_Game;
		Vungle.playAd();
	}

	private void OnAdFinished()
	{
		if (!_rewarded)
			return;
		_rewarded = false;
		Upgrade.AddCoins(REWARD_COINS);
		StartCoroutine(SayReward());
	}

	// A frame later, once the caller has closed its "please wait".
	private IEnumerator SayReward()
	{
		yield return null;
		string[] parts = ShopDesc.list[(int)SHOP_ITEM.COINS_FREE].description[(int)Localization_APvDZ.language].Split('\n');
		_waitmenu.Show(parts[0], "+" + REWARD_COINS, false, true, false,
			BaseMenu.activePopupMenu != null ? BaseMenu.activePopupMenu : BaseMenu.activeMenu);
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused)
			return;
		if (NoCBOnResume)
			NoCBOnResume = false;
		else
			ShowAdv(Adv_Type.Restartlevel);
	}
}
