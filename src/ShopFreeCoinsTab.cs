/*
 * Fills row i from ShopDesc entry SHOP_ITEM.COINS_10 + i. The first line of the localized text
 * becomes the caption, the second the description, and the entry's price is shown.
 */
using UnityEngine;

public class ShopFreeCoinsTab : MonoBehaviour 
{
    #region Public variables

    public ShopCoinsSlot[] slots;

    #endregion

    #region Public methods

    public void OnEnable()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            ShopCoinsSlot slot = slots[i];

            string[] parts = ShopDesc.list[(int)SHOP_ITEM.COINS_10 + i].
                description[(int)Localization_APvDZ.language].Split(new char[] { '\n' });

            slot.caption.text = parts[0];
            slot.description[0].text = parts[1];
            slot.price.text = ShopDesc.list[(int)SHOP_ITEM.COINS_10 + i].price;
        }
    }

    #endregion
}
