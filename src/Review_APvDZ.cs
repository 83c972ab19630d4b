using System;
using UnityEngine;

// The rate-the-app prompt, offered once after each of a few levels until the player rates.
public static class Review_APvDZ
{
	private static readonly int[] LEVELS = { 9, 19, 29, 59 };

	public static void Leave(int levelLocationNumber)
	{
		string asked = "ReviewAsked" + levelLocationNumber;
		if (Array.IndexOf(LEVELS, levelLocationNumber) < 0 || PlayerPrefs.HasKey("Reviewed") || PlayerPrefs.HasKey(asked))
			return;
		PlayerPrefs.SetInt(asked, 1);
		Debug.Log(AMAlerts.Show("Rate us", "Do you enjoy the game? Please rate it.",
			new string[] { LocalizedTexts.GetValue(TEXT_ID.CANCEL), "Rate" }, index =>
			{
				if (index == 1)
				{
					PlayerPrefs.SetInt("Reviewed", 1);
					Application.OpenURL("market://details?id=" + APvDZ_Platform.prefix);
				}
			}));
	}
}
