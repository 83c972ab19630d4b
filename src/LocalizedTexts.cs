// The game's texts, one row per TEXT_ID plus the raw rows read by number: 39..42 come-back reminders,
// 93 + location the location titles, 98..101 lives-full notifications.
public static class LocalizedTexts
{
	/// <summary>
	/// One text per language, read with the LANGUAGE value as index; this constructor makes a
	/// single slot, ENGLISH (0).
	/// </summary>
	public class Row
	{
		public string[] values;

		public Row(string text)
		{
			values = new string[] { text };
		}
	}

	/// <summary>
	/// Indexed by the TEXT_ID number or, for the raw rows, by plain number; there are 102 rows so
	/// that the highest, 101, fits.
	/// </summary>
	public static Row[] values;

	static LocalizedTexts()
	{
		values = new Row[102];
		// Every row starts empty, so a number that nothing below sets reads as an empty string
		// rather than a null row.
		for (int i = 0; i < values.Length; i++)
			values[i] = new Row(string.Empty);
		Set(TEXT_ID.PROC_FAIL, "Error");
		Set(TEXT_ID.PROC_WAIT, "Please wait");
		Set(TEXT_ID.PROC_REQUEST, "Waiting for the store...");
		Set(TEXT_ID.PROC_REQUEST_FAIL, "The purchase did not go through.");
		Set(TEXT_ID.FB_NO_INTERNET_MASSAGE, "No internet connection.");
		Set(TEXT_ID.NOT_ENOUGH_CAPTION, "Not enough coins");
		Set(TEXT_ID.NOT_ENOUGH_TEXT, "You need \n more coins.\nBuy a pack of \n coins?");
		Set(TEXT_ID.NOT_ENOUGH_MEDAL_CAPTION, "Not enough medals");
		Set(TEXT_ID.NOT_ENOUGH_MEDAL_TEXT, "Buy a stack of medals?");
		Set(TEXT_ID.CANCEL, "Cancel");
		Set(TEXT_ID.BUY_BUTTON, "Buy");
		Set(TEXT_ID.SOCIAL_DONE, "I earned an achievement:");
		Set(TEXT_ID.ADS_NO_DATA, "No video is ready. Try later.");
		Set(TEXT_ID.HOT_DEALS_CAPTION, "Hot deal");
		Set(TEXT_ID.HOT_DEALS_UPGRADE_2, "Upgrade to level 2");
		Set(TEXT_ID.HOT_DEALS_UPGRADE_3, "Upgrade to level 3");
		Set(TEXT_ID.HOT_DEALS_COINS_0, "A bag of coins");
		// Offsets from one id reach the ids after it: +1 and +2 are the next two coin deals.
		Set(TEXT_ID.HOT_DEALS_COINS_0 + 1, "A pot of coins");
		Set(TEXT_ID.HOT_DEALS_COINS_0 + 2, "A chest of coins");
		// The three powerup names end at POWERUP_0, so the first two sit just below it.
		Set(TEXT_ID.POWERUP_0 - 2, "First aid");
		Set(TEXT_ID.POWERUP_0 - 1, "Untouchable");
		Set(TEXT_ID.POWERUP_0, "Total annihilation");
		Set(TEXT_ID.DISCOUNT_PARTIAL, "Finish an upgrade");
		Set(TEXT_ID.DISCOUNT_COMPLETE, "Full upgrade");
		Set(TEXT_ID.DISCOUNT_GROUP, "Two plants");
		Set(TEXT_ID.DISCOUNT_PACK, "Plant and powerup");
		Set(TEXT_ID.DISCOUNT_COINS, "Coins");
		Set(TEXT_ID.WIN_LOSE_HEADER, "Level \nResult");
		Set(TEXT_ID.HARD_POPUP_HEADER, "Too hard?");
		Set(TEXT_ID.HARD_POPUP_TEXT, "Try #, it helps.");
		Set(TEXT_ID.SHOP_TIME_HEADER, "Shop time");
		Set(TEXT_ID.SHOP_TIME_TEXT, "The next levels are harder. Get #!");
		Set(TEXT_ID.WIN_NEXT_TIME_HEADER, "Well done");
		Set(TEXT_ID.WIN_NEXT_TIME_TEXT, "For more stars next time, get #.");
		Set(TEXT_ID.LOSE_RETRY_HEADER, "Try again");
		Set(TEXT_ID.LOSE_RETRY_TEXT, "With # it goes better.");
		values[39] = new Row("The zombies are back. Come and stop them!");
		values[40] = new Row("Your plants miss you.");
		values[41] = new Row("A new day, new zombies.");
		// Row 42 shares the Row object of 41, so both give the same text; 101 and 100 do likewise.
		values[42] = values[41];
		values[94] = new Row("The castle");
		values[95] = new Row("The city");
		values[96] = new Row("The moon");
		values[98] = new Row("Your lives are full again.");
		values[99] = new Row("Full lives: time to play!");
		values[100] = new Row("All lives are back.");
		values[101] = values[100];
	}

	static void Set(TEXT_ID id, string text)
	{
		// The id's number is the array index; a number of 102 or more throws
		// IndexOutOfRangeException.
		values[(int)id] = new Row(text);
	}

	public static string GetValue(TEXT_ID id)
	{
		// With one-slot rows, ENGLISH (0) is the only valid language index here.
		return values[(int)id].values[(int)Localization_APvDZ.language];
	}
}
