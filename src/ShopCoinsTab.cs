/*
 * Fills a list of shop rows from ShopDesc entries starting at startIndex, then stacks the visible
 * rows inside content. For the paid coins list only the first five rows stay visible. Otherwise
 * rows are hidden by platform and by social reward flags in PlayerPrefs. The second loop positions
 * whatever is active, so visibility is settled before it runs.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class ShopCoinsTab : MonoBehaviour
{

    #region Public variables

    public ShopCoinsSlot[] slots;
    public RectTransform content;

    // Начальный индекс товаров вкладки в магазине
    public SHOP_ITEM startIndex = SHOP_ITEM.COINS_FREE;

    #endregion

    #region Public methods

    public void OnEnable()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            ShopCoinsSlot slot = slots[i];
  

            // Each description needs a line break: the text before it becomes the caption and the
            // text after it the description. A text without one makes parts[1] throw.
            String[] parts = ShopDesc.list[(int)startIndex + i].description[(int) Localization_APvDZ.language].Split(new char[] {'\n'});
            slot.caption.text = parts[0];
            slot.description[0].text = parts[1];

            // Для платных монет показывать только первые пять слотов
            if (startIndex == SHOP_ITEM.COINS_10)
            {
                if (i != 5)
                {
                    slot.price.text = ShopDesc.list[(int)startIndex + i].price;
                }
                else
                {
                    // Slot 5 gets ShopDesc entry 34 and an "OK" price, but the i < 5 check below
                    // hides it like any later slot.
                    parts = ShopDesc.list[34].description[(int)Localization_APvDZ.language].Split(new char[] { '\n' });
                    slot.caption.text = parts[0];
                    slot.description[0].text = parts[1];

                    slot.price.text = "OK";
                }
                slot.gameObject.SetActive(i < 5);
            }
            else if (i == 0)
            {
                // Only Kindle Fire changes this row; elsewhere its state is left as it is.
                if (APvDZ_Platform.current == PLATFORM.KINDLE_FIRE)
                {
                    slot.gameObject.SetActive(false);
                }
            }
            // Если лайк в Facebook уже поставлен, скрыть слот лайка
            else if (i == 1)
            {
                slot.gameObject.SetActive(!PlayerPrefs.HasKey("apvdz_fb_like"));
            }

            // Если в твитер уже подписались, спрятать слот
            else
                if (i == 2)
                {
                    slot.gameObject.SetActive(!PlayerPrefs.HasKey("apvdz_tw_follow"));
                }
        }

        // Stacks active rows from the top with an 8-unit gap after each and 8 more at the end. For
        // example, two 200-high rows sit at 0 and -208, and content becomes 424 high.
        float height = 0f;

        for (int i = 0; i < slots.Length; i++)
        {
            ShopCoinsSlot slot = slots[i];
            if (slot.gameObject.activeInHierarchy)
            {
                slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -height);
                height += slot.GetComponent<RectTransform>().sizeDelta.y + 8f;
            }
        }

        content.sizeDelta = new Vector2(0f, height + 8f);
    }

    #endregion

    
}
