using System;
using System.Collections.Generic;
using UnityEngine;

// Hot deals: a new one starts every CONST.DISCOUNT_PERIOD hours and lasts CONST.DISCOUNT_TIME hours.
// Kept in PlayerPrefs: "Discounts" holds the deals, "DiscountNext" when the next one is due (UTC ticks).
public class Discount
{
	public enum TYPE
	{
		PARTIAL,
		COMPLETE,
		GROUP,
		PACK,
		COINS
	}

	// A plant (UPGRADE_ENTITY), a powerup 0..2 or a coin offer 0..2, by the deal's type.
	public class Slot
	{
		public int description;
	}

	public static event Action<Discount[]> onChange;
	// Store prices of items DISCOUNT_PARTIAL..DISCOUNT_PACK, then of the three coin offers.
	public static string[] prices = { "1.99", "2.99", "3.99", "2.99", "0.99", "1.99", "3.99" };
	// Percent off by TYPE.
	static int[] values = { 40, 50, 50, 60, 30 };

	int id;
	public TYPE type;
	public int value;
	public Slot[] slots;
	public DateTime expired;

	public static Discount[] list
	{
		get
		{
			List<Discount> deals = new List<Discount>();
			foreach (string item in PlayerPrefs.GetString("Discounts", string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = item.Split(',');
				Discount deal = new Discount(int.Parse(f[0]), (TYPE)int.Parse(f[1]), int.Parse(f[3]), int.Parse(f[4]));
				deal.expired = new DateTime(long.Parse(f[2]), DateTimeKind.Utc);
				deals.Add(deal);
			}
			return deals.ToArray();
		}
	}

	public static bool isNew
	{
		get
		{
			return PlayerPrefs.GetInt("DiscountNew", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("DiscountNew", value ? 1 : 0);
		}
	}

	Discount(int id, TYPE type, int first, int second)
	{
		this.id = id;
		this.type = type;
		value = values[(int)type];
		slots = new Slot[] { new Slot(), new Slot() };
		slots[0].description = first;
		slots[1].description = second;
	}

	// Stores the deals, newest last, and tells the listeners.
	public static void Save(Discount[] deals)
	{
		string text = string.Empty;
		foreach (Discount d in deals)
			text += d.id + "," + (int)d.type + "," + d.expired.Ticks + "," + d.slots[0].description + "," + d.slots[1].description + ";";
		PlayerPrefs.SetString("Discounts", text);
		if (deals.Length == 0)
			isNew = false;
		if (onChange != null)
			onChange(deals);
	}

	// Starts a deal when one is due and fewer than two are on; the first is due a period after the first look.
	public static void StartNext()
	{
		DateTime now = DateTime.UtcNow;
		if (!PlayerPrefs.HasKey("DiscountNext"))
			PlayerPrefs.SetString("DiscountNext", now.AddHours(CONST.DISCOUNT_PERIOD).Ticks.ToString());
		Discount[] deals = list;
		if (now.Ticks < long.Parse(PlayerPrefs.GetString("DiscountNext", "0")) || deals.Length >= 2)
			return;
		int n = PlayerPrefs.GetInt("DiscountCount", 0);
		Discount deal = null;
		for (int i = 0; i < 5 && deal == null; i++)
			deal = Make(n, (TYPE)((n + i) % 5));
		deal.expired = now.AddHours(CONST.DISCOUNT_TIME);
		PlayerPrefs.SetInt("DiscountCount", n + 1);
		PlayerPrefs.SetString("DiscountNext", now.AddHours(CONST.DISCOUNT_PERIOD).Ticks.ToString());
		List<Discount> all = new List<Discount>(deals);
		all.Add(deal);
		isNew = true;
		Save(all.ToArray());
	}

	// The deal of this type for the player's plants, or null when none can be made.
	static Discount Make(int n, TYPE type)
	{
		int first = -1;
		int second = -1;
		for (int i = 0; i < 7; i++)
		{
			int plant = (n + i) % 7;
			int level = Upgrade.GetValue((UPGRADE_ENTITY)plant);
			if (type == TYPE.PARTIAL ? level == 1 : type == TYPE.COMPLETE ? level == 0 : level < 2)
			{
				if (first < 0)
					first = plant;
				else if (second < 0)
					second = plant;
			}
		}
		if (type == TYPE.COINS)
			return new Discount(n, type, n % 3, -1);
		if (type == TYPE.PACK && first >= 0)
			return new Discount(n, type, first, n % 3);
		if (type == TYPE.GROUP ? second >= 0 : first >= 0)
			return new Discount(n, type, first, second);
		return null;
	}

	bool IsAvailable()
	{
		if (expired <= DateTime.UtcNow)
			return false;
		if (type == TYPE.COINS)
			return true;
		if (type == TYPE.GROUP && Upgrade.GetValue((UPGRADE_ENTITY)slots[1].description) == 2)
			return false;
		int level = Upgrade.GetValue((UPGRADE_ENTITY)slots[0].description);
		return type == TYPE.COMPLETE ? level == 0 : level < 2;
	}

	// Drops the deals that have expired or whose plants no longer need them.
	public static void RemoveUnavailable()
	{
		Discount[] deals = list;
		List<Discount> left = new List<Discount>();
		foreach (Discount d in deals)
			if (d.IsAvailable())
				left.Add(d);
		if (left.Count < deals.Length)
			Save(left.ToArray());
	}

	// Grants what the deal holds and retires it.
	public void Use()
	{
		int first = slots[0].description;
		if (type == TYPE.COINS)
			Upgrade.AddCoins(CONST.PRICE_COINS[first + 1]);
		else
			Upgrade.SetValue((UPGRADE_ENTITY)first, 2);
		if (type == TYPE.GROUP)
			Upgrade.SetValue((UPGRADE_ENTITY)slots[1].description, 2);
		if (type == TYPE.PACK)
			Upgrade.AddSpec(slots[1].description, CONST.DISCOUNT_PACK_POWERUP_COUNT[slots[1].description]);
		List<Discount> left = new List<Discount>();
		foreach (Discount d in list)
			if (d.id != id)
				left.Add(d);
		Save(left.ToArray());
	}

	public Dictionary<string, string> GetParameters(bool fromClick)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		result.Add("type", type.ToString());
		result.Add("value", value.ToString());
		result.Add("from", fromClick ? "click" : "auto");
		return result;
	}
}
