/*
 * Shows one entry of Discount.list as an offer popup and buys it through WaitMenu's store
 * purchase. Show stores the entry in _discount and fills the banner, percentage, caption, price
 * and up to five Slot rows. It also sizes the window for one or two rows. Update then redraws the
 * countdown from that entry every frame. Buy reads the same _discount to pick the store item, and
 * its callback calls Use on it, opens the success menu and may refresh the shop's sales tab. The
 * callback given to Show runs when the back button closes this menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HotDealMenu : BaseMenu
{
   

    #region Public variables

    /// <summary>
    /// One offer row: either a three-layer plant icon or a single coin or powerup icon, plus a
    /// text.
    /// </summary>
    [Serializable]
    public class Slot
    {
        #region Отображение

        public GameObject gameObject;

        // Иконка растения.
        public Image[] plantIcons;

        // Иконка монетки или спец. предмета.
        public Image coinOrPowerupIcon;

        // Описание промо-предложения.
        public Text description;

        #endregion

        #region Поведение

        /// <summary>
        /// Fills the row from sprite tables on hotDealMenu, where a negative index means unused. A
        /// plantIndex of 0 or more picks the plant layout: plantValue selects the back and front
        /// layers and plantIndex the middle icon. For example, Setup(-1, -1, 4, 2, ...) shows
        /// plantIconSprites[4] between the level-2 layers. Otherwise the coin or powerup icon is
        /// shown.
        /// </summary>
        public void Setup(int coinIndex, int powerupIndex, int plantIndex, int plantValue, HotDealMenu hotDealMenu, String description = null)
        {
            if (plantIndex >= 0)
            {
                plantIcons[0].sprite = hotDealMenu.backPlantIconSprites[plantValue];
                plantIcons[1].sprite = hotDealMenu.plantIconSprites[plantIndex];
                plantIcons[2].sprite = hotDealMenu.frontPlantIconSprites[plantValue];

                // Each branch sets both the first layer and the coin icon, so the two layouts are
                // not shown together.
                plantIcons[0].gameObject.SetActive(true);
                coinOrPowerupIcon.gameObject.SetActive(false);
            }
            else
            {
                plantIcons[0].gameObject.SetActive(false);
                coinOrPowerupIcon.gameObject.SetActive(true);
            }
            
            // Both sprite checks can run; if coinIndex and powerupIndex are both 0 or more, the
            // powerup sprite, assigned last, is the one shown.
            if (coinIndex >= 0)
            {
                coinOrPowerupIcon.sprite = hotDealMenu.coinsSprites[coinIndex];
            }

            if (powerupIndex >= 0)
            {
                coinOrPowerupIcon.sprite = hotDealMenu.powerupsSprites[powerupIndex];
            }

            // A null or empty description leaves the text from an earlier Setup on this row.
            if (!String.IsNullOrEmpty(description))
            {
                this.description.text = description;
            }
        }

        #endregion
    }

    // Список слотов для предложения.
    public Slot[] slots;

    // Размер окна всплывающего меню.
    public RectTransform window;

    // Цена предложения в реальной валюте.
    public Text price;

    #region Таймер.

    /// <summary>
    /// Update writes hours:minutes here while an hour or more remains, and minutes:seconds below
    /// that.
    /// </summary>
    public Text timer;

    #endregion

    #region Баннер с названием типа предложения.

    /// <summary>
    /// Its sprite is bannerSprites indexed by the integer value of the discount type, so that array
    /// follows the order of Discount.TYPE.
    /// </summary>
    public Image banner;

    #endregion

    // Описание предложения.
    public Text caption;

    // Значение скидки текстом.
    public Text discountValue;

    #region Различные спрайты.

    // Иконки улучшений.
    public Sprite[] powerupsSprites;

    // Иконки монет.
    public Sprite[] coinsSprites;

    // Иконка растения нижний слой (яркость)
    public Sprite[] backPlantIconSprites;

    // Иконка растения верхний слой (линия огня)
    public Sprite[] frontPlantIconSprites;

    // Иконки растений.
    public Sprite[] plantIconSprites;

    // Иконки банера.
    public Sprite[] bannerSprites;

    #endregion

    /// <summary>
    /// Shows the waiting and failure dialogs and performs the store purchase in Buy.
    /// </summary>
    public WaitMenu waitMenu;

    public BaseMenu successMenu;

    #endregion

    #region Private variables

    /// <summary>
    /// Null until the first Show; Update draws no timer while it is null, and Buy reads its type,
    /// so Show must run first.
    /// </summary>
    private Discount _discount;

    /// <summary>
    /// Passed to every analytics event; Show sets it to true in the creation event call, which only
    /// runs when an analytics key is set.
    /// </summary>
    private bool _fromClick = false; 

    #endregion

    #region Public methods.

    /// <summary>
    /// Fills the menu for Discount.list[index] with no back menu or callback, so the menu is not
    /// opened here.
    /// </summary>
    public void Show(int index)
    {
        Show(index, null, null);
    }

    /// <summary>
    /// Replaced on every Show (null through the one-argument overload) and invoked from
    /// ClickBackButton.
    /// </summary>
    private Action _callback;

    /// <summary>
    /// Needs a valid index into Discount.list and at least five entries in slots.
    /// </summary>
    public void Show(int index, BaseMenu backMenu, Action callback)
    {
        _callback = callback;

        _discount = Discount.list[index];

        banner.sprite = bannerSprites[((int) _discount.type)];

        // A value of 30 shows as "-30%".
        discountValue.text = "-" + _discount.value + "%";

        // Default caption; each of the five type cases replaces it, so it remains only for a type
        // none of them handles.
        caption.text = LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_CAPTION);

        switch (_discount.type)
        {
            // One plant at level 2: slot 1 is hidden, the window uses the shorter 908 height, and
            // slot 2 alone shows the summary.
            case Discount.TYPE.PARTIAL:
            {
                slots[1].gameObject.SetActive(false);
                window.sizeDelta = new Vector2(1300f, 908f);
                slots[0].Setup(-1, -1, _discount.slots[0].description,
                    2, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_3));

                caption.text = LocalizedTexts.GetValue(TEXT_ID.DISCOUNT_PARTIAL);

                // Discount.prices holds the four plant offer types at indices 0 to 3 in case
                // order, and coin packs from index 4.
                price.text = Discount.prices[0];

                slots[2].gameObject.SetActive(true);
                slots[3].gameObject.SetActive(false);
                slots[4].gameObject.SetActive(false);

                slots[2].Setup(-1, -1, _discount.slots[0].description,
                    2, this, "x1");
                break;
            }
            // The same plant at levels 1 and 2 in a 1120-high window, with summary slots 3 and 4.
            case Discount.TYPE.COMPLETE:
            {
                slots[1].gameObject.SetActive(true);
                window.sizeDelta = new Vector2(1300f, 1120f);
                slots[0].Setup(-1, -1, _discount.slots[0].description, 1, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_2));
                slots[1].Setup(-1, -1, _discount.slots[0].description,
                    2, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_3));

                caption.text = LocalizedTexts.GetValue(TEXT_ID.DISCOUNT_COMPLETE);

                price.text = Discount.prices[1];

                slots[2].gameObject.SetActive(false);
                slots[3].gameObject.SetActive(true);
                slots[4].gameObject.SetActive(true);

                slots[3].Setup(-1, -1, _discount.slots[0].description, 1, this, "x1");
                slots[4].Setup(-1, -1, _discount.slots[0].description, 2, this, "x1");
                break;
            }
            // Two plants, taken from discount slots 0 and 1, both at level 2.
            case Discount.TYPE.GROUP:
            {
                slots[1].gameObject.SetActive(true);
                window.sizeDelta = new Vector2(1300f, 1120f);
                slots[0].Setup(-1, -1, _discount.slots[0].description, 2, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_3));
                slots[1].Setup(-1, -1, _discount.slots[1].description, 2, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_3));

                caption.text = LocalizedTexts.GetValue(TEXT_ID.DISCOUNT_GROUP);

                price.text = Discount.prices[2];

                slots[2].gameObject.SetActive(false);
                slots[3].gameObject.SetActive(true);
                slots[4].gameObject.SetActive(true);

                slots[3].Setup(-1, -1, _discount.slots[0].description, 2, this, "x1");
                slots[4].Setup(-1, -1, _discount.slots[1].description, 2, this, "x1");
                break;
            }
            // A level-2 plant plus a powerup. The powerup rows pass the discount value as
            // powerupIndex, and the summary shows the count from DISCOUNT_PACK_POWERUP_COUNT.
            case Discount.TYPE.PACK:
            {
                slots[1].gameObject.SetActive(true);
                window.sizeDelta = new Vector2(1300f, 1120f);
                slots[0].Setup(-1, -1, _discount.slots[0].description, 2, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_UPGRADE_3));
                slots[1].Setup(-1, _discount.slots[1].description, -1, -1, this,
                    LocalizedTexts.GetValue(TEXT_ID.POWERUP_0 - _discount.slots[1].description));

                caption.text = LocalizedTexts.GetValue(TEXT_ID.DISCOUNT_PACK);

                price.text = Discount.prices[3];

                slots[2].gameObject.SetActive(false);
                slots[3].gameObject.SetActive(true);
                slots[4].gameObject.SetActive(true);

                slots[3].Setup(-1, -1, _discount.slots[0].description, 2, this, "x1");
                slots[4].Setup(-1, _discount.slots[1].description, -1, -1, this,
                    "x" + CONST.DISCOUNT_PACK_POWERUP_COUNT[_discount.slots[1].description]);
                break;
            }
            // With discount value n, this uses coin sprite n+1, text HOT_DEALS_COINS_0+n, price
            // entry 4+n and amount PRICE_COINS[n+1]. For example, n = 0 uses coinsSprites[1],
            // prices[4] and PRICE_COINS[1].
            case Discount.TYPE.COINS:
            {
                slots[1].gameObject.SetActive(false);
                window.sizeDelta = new Vector2(1300f, 908f);
                slots[0].Setup(_discount.slots[0].description + 1, -1, -1, -1, this,
                    LocalizedTexts.GetValue(TEXT_ID.HOT_DEALS_COINS_0 + _discount.slots[0].description));

                caption.text = LocalizedTexts.GetValue(TEXT_ID.DISCOUNT_COINS);

                price.text = Discount.prices[4 + _discount.slots[0].description];

                slots[2].gameObject.SetActive(true);
                slots[3].gameObject.SetActive(false);
                slots[4].gameObject.SetActive(false);

                slots[2].Setup(_discount.slots[0].description + 1, -1, -1, -1, this,
                    "x" + CONST.PRICE_COINS[_discount.slots[0].description + 1]);
                break;
            }
        }

        if (!string.IsNullOrEmpty(APvDZ_Platform.flurry_key))
        {
            // The assignment inside the call sets _fromClick to true, so the later Buy events pass
            // the same flag.
            FlurryBinding.LogEvent("HotDeals_Create", _discount.GetParameters(_fromClick = true));
        }

        // Only a non-null backMenu opens the menu here, as a submenu over it.
        if (backMenu != null)
        {
           OpenWithBack(backMenu);
        }
       
    }

    public override void Update()
    {
        base.Update();

        if (_discount != null)
        {
            // Starts from the remaining minutes. At 60 or more they display as hours:minutes, so
            // 150 shows 02:30. Below an hour they become seconds, so 12.5 minutes turns into 750
            // and shows 12:30.
            float seconds = (float) (_discount.expired - DateTime.UtcNow).TotalMinutes;
            if (seconds < 60f)
            {
                seconds *= 60f;
            }
            // An expired offer shows 00:00.
            if (seconds < 0f)
            {
                seconds = 0f;
            }
            timer.text = ((int) seconds / 60).ToString("00") + ":" + ((int) seconds % 60).ToString("00");
        }

    }

    /// <summary>
    /// Shows the waiting dialog and starts the store purchase matching _discount.type; the outcome
    /// arrives in callback.
    /// </summary>
    public void Buy()
    {
        // On success: opens the success menu over _backMenu, calls Use on the discount and runs
        // GameLogic.AfterUpgrade. On failure: shows a dialog whose answer reopens this menu over
        // _backMenu, or hides it when there is none.
        System.Action<bool, int> callback = (result, item) =>
        {
            if (_discount != null)
            {
                if (!String.IsNullOrEmpty(APvDZ_Platform.flurry_key))
                {
                    FlurryBinding.LogEvent("HotDeals_ClickToBuy", _discount.GetParameters(_fromClick));
                }
            }

            if (result)
            {
                if (!String.IsNullOrEmpty(APvDZ_Platform.flurry_key))
                {
                    FlurryBinding.LogEvent("HotDeals_Bought", _discount.GetParameters(_fromClick));
                }

                if (_discount != null)
                {
                    successMenu.OpenWithBack(_backMenu);

                    //успешность
                    _discount.Use();

                    // With no back menu, the shop's sales tab and its count badge are rebuilt
                    // after Use.
                    if (_backMenu == null)
                    {
                        MenuController.GetMenu<ShopMenu>().shopSalesTab.OnEnable();
                        MenuController.GetMenu<ShopMenu>().SetupSalesTabButton();
                    }

                    GameLogic.AfterUpgrade();
                }
            }
            else
            {
                waitMenu.Show(
                    LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                    LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                    false,
                    true, false,
                    this,
                    answer =>
                    {
                        // Проверить, меню открыто как попап, или вызвано как сабменю
                        if (_backMenu != null)
                        {
                            OpenWithBack(_backMenu);
                        }
                        else
                        {
                            SetActive(false);
                        }
                    });
            }
        };

        // Shown before the purchase starts, so a result dialog from the callback replaces it
        // instead of being covered by it.
        waitMenu.Show(
            LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT),
            LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST),
            true,
            false,
            false,
            this);

        switch (_discount.type)
        {
            case Discount.TYPE.PARTIAL:
                waitMenu.BuyItem(APvDZ_ITEM.DISCOUNT_PARTIAL, callback);
                break;
            case Discount.TYPE.COMPLETE:
                waitMenu.BuyItem(APvDZ_ITEM.DISCOUNT_COMPLETE, callback);
                break;
            case Discount.TYPE.GROUP:
                waitMenu.BuyItem(APvDZ_ITEM.DISCOUNT_GROUP, callback);
                break;
            case Discount.TYPE.PACK:
                waitMenu.BuyItem(APvDZ_ITEM.DISCOUNT_PACK, callback);
                break;
            case Discount.TYPE.COINS:
                // Coin offers map to consecutive store items counted from COINS_50K by the
                // discount value.
                waitMenu.BuyItem(APvDZ_ITEM.COINS_50K + _discount.slots[0].description, callback);
                break;
        }
    }

    /// <summary>
    /// Runs the Show callback only when this menu is in front: the active popup if it is a popup,
    /// or the active menu while no popup is open. base.ClickBackButton then does the usual back
    /// handling.
    /// </summary>
    public override void ClickBackButton()
    {
        if ((popup && _activePopupMenu == this) ||
            (_activePopupMenu == null && !popup && _activeMenu == this))
        {
            if (_callback != null)
            {
                _callback();
            }
        }

        base.ClickBackButton();
    }

    #endregion
}
