using UnityEngine;

public class ShopSalesTab : MonoBehaviour
{
	public HotDealMenu[] deals; // one panel per current deal, shown inside the tab
	public ShopCoinsSlot allPlants; // all plants to level 2 (ShopMenu.BuyPlant(7)), while one is below

	public void OnEnable()
	{
		// Deals for plants already at their top level drop out.
		Discount.RemoveUnavailable();
		for (int i = 0; i < deals.Length; i++)
		{
			bool shown = i < Discount.list.Length;
			deals[i].gameObject.SetActive(shown);
			if (shown)
				deals[i].Show(i);
		}
		string[] parts = ShopDesc.list[26].description[(int)Localization_APvDZ.language].Split('\n');
		allPlants.caption.text = parts[0];
		allPlants.description[0].text = parts[1];
		allPlants.price.text = ShopDesc.list[26].price;
		allPlants.gameObject.SetActive(Upgrade.GetSaleCount() > Discount.list.Length);
	}
}
