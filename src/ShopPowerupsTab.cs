using UnityEngine;
using UnityEngine.UI;

public class ShopPowerupsTab : MonoBehaviour
{
	public ShopPowerupsSlot[] slots; // the offers 0..6

	public void OnEnable()
	{
		int coins = Upgrade.GetCoins();
		for (int i = 0; i < slots.Length; i++)
		{
			ShopPowerupsSlot slot = slots[i];
			string[] parts = ShopDesc.list[(int)SHOP_ITEM.FIRS_AID + i].description[(int)Localization_APvDZ.language].Split('\n');
			slot.caption.text = parts[0];
			slot.description[0].text = parts[1];
			// An icon for each of the three powerups the offer holds.
			for (int k = 0; k < 3; k++)
				slot.icons[k].gameObject.SetActive(CONST.POWERUP_ADD_COUNT[k * 7 + i] > 0);
			slot.price.text = CONST.PRICE_SPEC[i].ToString();
			slot.price.color = CONST.PRICE_SPEC[i] <= coins ? Color.white : Color.gray;
		}
	}

	public void Foldout(int id)
	{
		Foldout(slots, id);
	}

	// Shows the description of one slot and hides the others' (the plants tab's slots too).
	public static void Foldout(ShopPowerupsSlot[] slots, int id)
	{
		for (int i = 0; i < slots.Length; i++)
		{
			foreach (Text text in slots[i].description)
				text.gameObject.SetActive(i == id);
		}
	}
}
