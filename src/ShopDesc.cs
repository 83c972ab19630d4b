// The shop's items in SHOP_ITEM order: caption and text (one line each), the price shown, and the name
// the offer texts put in place of '#'.
public class ShopDesc
{
	/// <summary>
	/// One entry per language; each holds a caption and a text joined by '\n', which the shop tabs
	/// split apart.
	/// </summary>
	public string[] description;
	/// <summary>
	/// A coin count as text, a label such as "Free", or, after SetPrices, the store's price.
	/// </summary>
	public string price;
	public LocalizedTexts.Row offerName;

	/// <summary>
	/// Position is the SHOP_ITEM value; plant entries pair level 2 with PRICE_PLANT[n] and level 3
	/// with PRICE_PLANT[n + 8].
	/// </summary>
	public static ShopDesc[] list = {
		new ShopDesc("Sunflower level 2\nMore sun from each flower.", CONST.PRICE_PLANT[0]),
		new ShopDesc("Sunflower level 3\nThe most sun of all.", CONST.PRICE_PLANT[8]),
		new ShopDesc("Tomato level 2\nTomatoes fly faster.", CONST.PRICE_PLANT[1]),
		new ShopDesc("Tomato level 3\nTomatoes fly fastest.", CONST.PRICE_PLANT[9]),
		new ShopDesc("Pumpkin level 2\nA wall that lasts longer.", CONST.PRICE_PLANT[2]),
		new ShopDesc("Pumpkin level 3\nA wall that lasts longest.", CONST.PRICE_PLANT[10]),
		new ShopDesc("Peas level 2\nPeas reach further.", CONST.PRICE_PLANT[3]),
		new ShopDesc("Peas level 3\nPeas reach the whole lane.", CONST.PRICE_PLANT[11]),
		new ShopDesc("Cucumber level 2\nCucumbers hit harder.", CONST.PRICE_PLANT[4]),
		new ShopDesc("Cucumber level 3\nCucumbers hit hardest.", CONST.PRICE_PLANT[12]),
		new ShopDesc("Corn level 2\nMore corn per shot.", CONST.PRICE_PLANT[5]),
		new ShopDesc("Corn level 3\nThe most corn per shot.", CONST.PRICE_PLANT[13]),
		new ShopDesc("Pepper level 2\nPeppers burn hotter.", CONST.PRICE_PLANT[6]),
		new ShopDesc("Pepper level 3\nPeppers burn hottest.", CONST.PRICE_PLANT[14]),
		new ShopDesc("3 First aid\nHeals every plant.", CONST.PRICE_SPEC[0]),
		new ShopDesc("8 First aid\nHeals every plant.", CONST.PRICE_SPEC[1]),
		new ShopDesc("3 Untouchable\nNothing can hurt the plants for a while.", CONST.PRICE_SPEC[2]),
		new ShopDesc("8 Untouchable\nNothing can hurt the plants for a while.", CONST.PRICE_SPEC[3]),
		new ShopDesc("3 Total annihilation\nClears the whole field.", CONST.PRICE_SPEC[4]),
		new ShopDesc("8 Total annihilation\nClears the whole field.", CONST.PRICE_SPEC[5]),
		new ShopDesc("Powerup set\n3 of each powerup.", CONST.PRICE_SPEC[6]),
		new ShopDesc("1000 coins\nA handful of coins.", "0.99"),
		new ShopDesc("3000 coins\nA bag of coins.", "1.99"),
		new ShopDesc("7000 coins\nA pot of coins.", "3.99"),
		new ShopDesc("15000 coins\nA chest of coins.", "6.99"),
		new ShopDesc("40000 coins\nA mountain of coins.", "14.99"),
		new ShopDesc("All plants to level 3\nEvery plant at its best.", CONST.PRICE_PLANT[7]),
		new ShopDesc("More damage\nEvery plant hits harder.", CONST.PRICE_PLANT[15]),
		new ShopDesc("Free coins\nWatch a video for coins.", "Free"),
		new ShopDesc("400 coins\nLike our page.", "Free"),
		new ShopDesc("400 coins\nFollow us.", "Free"),
		new ShopDesc("5 medals\nA stack of medals.", "0.99"),
		new ShopDesc("12 medals\nA pile of medals.", "1.99"),
		new ShopDesc("30 medals\nA crate of medals.", "3.99"),
		new ShopDesc("Restore purchases\nWhat you bought is back.", "OK"),
		new ShopDesc("Double coins\nEvery level gives twice the coins.", "2.99")
	};

	// The store's prices, in APvDZ_ITEM order, replace the ones shown; a product the store didn't price keeps its own.
	public static void SetPrices(string[] prices)
	{
		// The ShopDesc index for each APvDZ_ITEM position, -1 where there is none: positions 0..4
		// are coin packs 21..25, 18..20 are medals 31..33, and 21 is double coins 35.
		int[] shop = { 21, 22, 23, 24, 25, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 31, 32, 33, 35 };
		// The prices array may have at most 22 entries, one per position in the table above.
		for (int i = 0; i < prices.Length; i++)
		{
			// A product with no price keeps the price it already shows.
			if (string.IsNullOrEmpty(prices[i]))
				continue;
			// Example: prices[2] goes to list[23], the 7000-coins pack; a -1 position from
			// DISCOUNT_PARTIAL up to STACK fills Discount.prices, starting at 0, and any other
			// position is dropped.
			if (shop[i] >= 0)
				list[shop[i]].price = prices[i];
			else if (i >= (int)APvDZ_ITEM.DISCOUNT_PARTIAL && i < (int)APvDZ_ITEM.STACK)
				Discount.prices[i - (int)APvDZ_ITEM.DISCOUNT_PARTIAL] = prices[i];
		}
	}

	/// <summary>
	/// Coin prices become plain numbers as text, so 500 shows as "500".
	/// </summary>
	ShopDesc(string text, int coins) : this(text, coins.ToString())
	{
	}

	ShopDesc(string text, string price)
	{
		// A one-entry array, so only language index 0 exists.
		description = new string[] { text };
		this.price = price;
		// The caption before the first '\n'; a text with no '\n' would give the whole text.
		offerName = new LocalizedTexts.Row(text.Split('\n')[0]);
	}
}
