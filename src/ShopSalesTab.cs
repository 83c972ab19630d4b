using UnityEngine;

public class ShopSalesTab : MonoBehaviour
{
	public HotDealMenu[] deals; // one panel per current deal, shown inside the tab

	public void OnEnable()
	{
		for (int i = 0; i < deals.Length; i++)
		{
			bool shown = i < Discount.list.Length;
			deals[i].gameObject.SetActive(shown);
			if (shown)
				deals[i].Show(i);
		}
	}
}
