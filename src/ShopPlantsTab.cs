/*
 * Fills each plant slot on enable from the saved plant levels and coins: slots 0..6 show one
 * plant's next upgrade, slot 7 the all-plants offer and slot 8 the damage, and a level of 2 or
 * more shows sold out.
 */
using UnityEngine;

public class ShopPlantsTab : MonoBehaviour
{
	// The plant of each shop slot.
	public static UPGRADE_ENTITY[] adapter =
	{
		UPGRADE_ENTITY.SUNFLOWER, UPGRADE_ENTITY.TOMATO, UPGRADE_ENTITY.PUMPKIN, UPGRADE_ENTITY.PEAS,
		UPGRADE_ENTITY.CUCUMBER, UPGRADE_ENTITY.CORN, UPGRADE_ENTITY.PEPPER
	};

	// Slots 0..6 the plants, 7 all plants to level 2, 8 the damage.
	public ShopPlantsSlot[] slots;

	public void OnEnable()
	{
		int coins = Upgrade.GetCoins();
		for (int i = 0; i < slots.Length; i++)
		{
			int level;
			int price;
			int desc;
			if (i < 7)
			{
				level = Upgrade.GetValue(adapter[i]);
				// Example: a tomato at level 1 costs PRICE_PLANT[9] and shows entry 3, its level-3
				// text.
				price = CONST.PRICE_PLANT[Mathf.Min(level, 1) * 8 + (int)adapter[i]];
				desc = i * 2 + Mathf.Min(level, 1);
			}
			else
			{
				level = 2;
				if (i == 7)
				{
					// Takes the lowest of the seven plant levels, so the slot is sold out only
					// when all seven are at 2.
					for (int p = 0; p < 7; p++)
						level = Mathf.Min(level, Upgrade.GetValue((UPGRADE_ENTITY)p));
				}
				else if (!Upgrade.IsAddDamage())
					level = 0;
				// Slot 7 uses PRICE_PLANT[7] and entry 26, and slot 8 uses PRICE_PLANT[15] and
				// entry 27.
				price = CONST.PRICE_PLANT[(i - 7) * 8 + 7];
				desc = 26 + i - 7;
			}

			ShopPlantsSlot slot = slots[i];
			string[] parts = ShopDesc.list[desc].description[(int)Localization_APvDZ.language].Split('\n');
			slot.caption.text = parts[0];
			slot.description[0].text = parts[1];
			for (int k = 0; k < slot.icons.Length; k++)
				slot.icons[k].gameObject.SetActive(k < level);
			slot.soldOut.gameObject.SetActive(level >= 2);
			slot.price.text = level >= 2 ? string.Empty : price.ToString();
			slot.price.color = price <= coins ? Color.white : Color.gray;
		}
	}

	public void Foldout(int slot)
	{
		ShopPowerupsTab.Foldout(slots, slot);
	}
}
