/*
 * Runs the shop: switches tab groups, spends coins on plant upgrades and powerups, and buys coins,
 * medals and double coins through WaitMenu. _BuyPlant and _BuyPowerup spend coins and return false
 * when SpendCoins fails. BuyPlant and BuyPowerup then pass the same price to BuyPlantOrPowerup,
 * which suggests a coin pack and calls the private method again once it is bought. Store flows
 * show a waiting dialog first and answer in a callback that opens the success menu or a failure
 * dialog, then returns to a tab. Tabs 0 to 3 are plants, powerups, coins and medals, as their
 * refreshes and return tabs show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ShopMenu : CurrencyMenu
{

    /// <summary>
    /// Chooses the reward and store item in Buy, which has cases for the first three values.
    /// </summary>
    public enum BUY_TYPE
    {
        COINS = 0,
        MEDALS,
        COINS_DOUBLE,
        RESTORE,
    }

    /// <summary>
    /// Wrapper that lets the inspector hold one object list per tab, since Unity does not serialize
    /// nested arrays.
    /// </summary>
    [Serializable]
    public class TabList
    {
        public GameObject[] list;
    }

    /// <summary>
    /// Indexed by tab number in OpenTab; each entry lists the objects shown for that tab.
    /// </summary>
    public TabList[] tabGameObjects;
    public RectTransform[] tabContainers;
    public WaitMenu waitMenu;
    public SuccessMenu successMenu;
    public Text powerupCount;
    public Text upgradeCount;
    public Text saleCount;
    public ShopPlantsTab shopPlantsTab;
    public ShopPowerupsTab shopPowerupsTab;
    public ShopCoinsTab shopCoinsTab;
    public ShopMedalsTab shopMedalsTab;
    public ShopCoinsTab shopFreeCoinsTab;
    public ShopSalesTab shopSalesTab;
    public ScrollRect[] scrollRects;

    public GameObject hint;

    public ButtonOnlyLeft salesTabButton;

    #region Public methods

    /// <summary>
    /// Deactivates other tabs first and activates the chosen one second, so an object listed under
    /// several tabs stays active if the chosen tab lists it. Null entries are skipped, and an index
    /// outside the array closes every tab.
    /// </summary>
    public void OpenTab(int index)
    {
        // Сперва закрыть все вкладки, затем открыть только нужную
        for (int i = 0; i < tabGameObjects.Length; i++)
        {
            if (index != i)
            {
                foreach (GameObject gameObj in tabGameObjects[i].list)
                {
                    if (gameObj != null)
                    {
                        gameObj.SetActive(false);
                    }
                }
            }
        }

        for (int i = 0; i < tabGameObjects.Length; i++)
        {
            if (index == i)
            {
                foreach (GameObject gameObj in tabGameObjects[i].list)
                {
                    if (gameObj != null)
                    {
                        gameObj.SetActive(true);
                    }
                }
            }
        }
    }

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        if (value && hint != null)
        {
            // Shown only in location 4 after a finished level that was not lost, while the
            // sunflower is below level 1.
            hint.SetActive(GameLogic.levelLocationNumber == 4 && 
                Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER) < 1 && GameLogic.isEnd && !GameLogic.isLose);
        }
        if (value)
        {
            // Порядок поиска свободного предмета в магазине: растения
            // спецпредметы, монетки.
            int shopCount = Upgrade.GetShopEnabledPlantCount(Upgrade.GetCoins());

            if (shopCount > 0)
            {
                OpenTab(0);
            }
            else
            {
                shopCount = Upgrade.GetShopEnabledSpecCount(Upgrade.GetCoins());
                if (shopCount > 0)
                {
                    OpenTab(1);
                }
                else
                {
                    OpenTab(2);
                }
            }
        }

        if (value)
        {
            SetupSalesTabButton();
        }
    }

    /// <summary>
    /// Values 0 to 6 are plant upgrades mapped through ShopPlantsTab.adapter; 7 and 8 are the
    /// all-plants and damage offers.
    /// </summary>
    private bool _BuyPlant(int value)
    {
        if (value < 7)
        {
            // Текущий уровень растения.
            int index = Upgrade.GetValue(ShopPlantsTab.adapter[value]);

            // Цена зависит от уровня и растения.
            int price = CONST.PRICE_PLANT[index * 8 + ((int) ShopPlantsTab.adapter[value])];

            if (Upgrade.SpendCoins(price))
            {
                index++;
                Upgrade.SetValue(ShopPlantsTab.adapter[value], index);
                shopPlantsTab.OnEnable();

                #region Вывести меню успешной покупки

                // На каждое растение по два описания, выбор зависит от нового уровня

                int indexLine = Mathf.Min(Mathf.Max(index - 1, 0), 1);

                int answerIndex = value * 2 + indexLine;

                String[] parts = ShopDesc.list[answerIndex].description[( int) Localization_APvDZ.language].Split(new char[]{'\n'});

                successMenu.Show(parts[0], parts[1], this, SuccessMenu.SUCCESS_TYPE.PLANTS,
                    value,
                    result =>
                    {
                        OpenTab(0);
                    });

                #endregion

                GameLogic.AfterUpgrade();
                return true;
            }
        }
        else
        {
            // Special offers read column 7 at row value - 7: value 7 uses entry 7 and value 8 uses
            // entry 15.
            int price = CONST.PRICE_PLANT[(value - 7)*8 + 7];
            if (Upgrade.SpendCoins(price))
            {
                switch (value)
                {
                    case 7:
                        
                        // Установить все растения на уровень 2
                        for (int i = 0; i < 7; i++)
                        {
                            Upgrade.SetValue((UPGRADE_ENTITY)i, 2);
                        }

                        shopSalesTab.OnEnable();
                        break;
                    case 8:
                        
                        // Увеличить урон
                        Upgrade.AddDamage();
                        shopPlantsTab.OnEnable();
                        break;
                }

                // Success texts for values 7 and 8 are ShopDesc entries 26 and 27.
                int answerIndex = 26 + value - 7;
                String[] parts = ShopDesc.list[answerIndex].description[(int) Localization_APvDZ.language].Split(new char[] {'\n'});

                successMenu.Show(parts[0], parts[1], this, SuccessMenu.SUCCESS_TYPE.PLANTS, 
                    value,
                    result =>
                    {
                        OpenTab(value == 7 ? 5 : 0);
                    });

                GameLogic.AfterUpgrade();
                return true;
            }
        }

        return false;
    }

    // Метод покупки, вызываемый из UI
    public void BuyPlant(int value)
    {
        // Если монет хватило, покупка уже совершена
        if (_BuyPlant(value))
        {
            return;
        }

        // Recomputes the price _BuyPlant used and passes _BuyPlant so the purchase is retried
        // after a coin pack is bought.
        if (value < 7)
        {
            BuyPlantOrPowerup(value, CONST.PRICE_PLANT[
                    Upgrade.GetValue(ShopPlantsTab.adapter[value]) * 8 + ((int)ShopPlantsTab.adapter[value])],
                0, _BuyPlant);
        }
        else
        {
            BuyPlantOrPowerup(value, CONST.PRICE_PLANT[(value - 7) * 8 + 7],
                value == 7 ? 5 : 0, _BuyPlant);
        }
    }

    private bool _BuyPowerup(int value)
    {
        int price = CONST.PRICE_SPEC[value];

        if (Upgrade.SpendCoins(price))
        {
            for (int i = 0; i < 3; i++)
            {
                // POWERUP_ADD_COUNT is read as three rows of seven, one row per spec counter, so
                // powerup v adds entries v, 7+v and 14+v.
                Upgrade.AddSpec(i, CONST.POWERUP_ADD_COUNT[i * 7 + value]);
            }

            // Success text at FIRS_AID + value; powerup 6 returns to tab 5, the others to the
            // powerups tab.
            int answerIndex = (int)SHOP_ITEM.FIRS_AID + value;
            String[] parts = ShopDesc.list[answerIndex].description[(int) Localization_APvDZ.language].Split(new char[]{'\n'});

            successMenu.Show(parts[0], parts[1], this, SuccessMenu.SUCCESS_TYPE.POWERUPS, 
                value,
                result =>
                {
                    OpenTab(value == 6 ? 5 : 1);
                });

            return true;
        }

        return false;
    }

    public void BuyPowerup(int value)
    {
        if (_BuyPowerup(value))
        {
            return;
        }
        // Uses the same price as _BuyPowerup and passes _BuyPowerup for the retry.
        BuyPlantOrPowerup(value, CONST.PRICE_SPEC[value],
            value == 6 ? 5 : 1, _BuyPowerup);
    }

    /// <summary>
    /// Picks the first of coin packs 0 to 4 whose PRICE_COINS amount covers the shortfall. For
    /// example, a price of 1200 with 500 coins gives a lack of 700 and the first pack of at least
    /// 700. If none of the five covers it, no dialog appears. NOT_ENOUGH_TEXT must split into at
    /// least four parts around the lack and the pack size.
    /// </summary>
    private void BuyPlantOrPowerup(int value, int price, int backTab, Func<int, bool> buyFunc)
    {
        // Не хватает монет.
        int lack = price - Upgrade.GetCoins();

        // Рекомендуется купить монеты.
        {
            int i = 0;
            while (i <= 4)
            {
                if (lack <= CONST.PRICE_COINS[i])
                {
                    String[] parts = LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_TEXT).Split(new char[]{'\n'});
                    
                    // Вывести сообщение с рекомендацией о покупке монет
                    waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_CAPTION),
                        parts[0] + lack + parts[1] + "\n" +
                        parts[2] + CONST.PRICE_COINS[i] + parts[3],
                        false,
                        true, true,
                        this,
                        // Реакция на нажатие ок
                        ok =>
                        {
                            // On confirmation the pack is bought; on success its coins are added
                            // and buyFunc retries the original purchase with the same value.
                            if (ok)
                            {
                                System.Action<bool, int> callback = (result, item) =>
                                {
                                    if (result)
                                    {
                                        // Adds the amount for the item index that BuyItem passes
                                        // back.
                                        Upgrade.AddCoins(CONST.PRICE_COINS[item]);
                                        buyFunc(value);
                                    }
                                    else
                                    {
                                        waitMenu.Show(
                                            LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                                            LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                                            false, true,
                                            false,
                                            this,
                                            answer => { OpenTab(backTab); });
                                    }
                                };

                                waitMenu.Show(
                                    LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT),
                                    LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST),
                                    true, false, false, this);
                                waitMenu.BuyItem((APvDZ_ITEM)i, callback);
                            }

                            // Runs right after the answer, whether confirmed or not, without
                            // waiting for the store result.
                            OpenTab(backTab);
                        });

                    break;
                }
                ++i;
            }
        }
    }

    public void BuyCoins(int value)
    {
        PAI_ADV.NoCBOnResume = true;

        // The coin pack value serves both as the store item (APvDZ_ITEM)value and as the
        // PRICE_COINS index in Buy.
        Buy(value, BUY_TYPE.COINS);
    }

    public void BuyDoubleCoins()
    {
        // Passes 0; Buy's callback replaces it with 5 for the success menu.
        Buy(0, BUY_TYPE.COINS_DOUBLE);
    }

    /// <summary>
    /// Asks the store to restore purchases. Success sets doubleCoins and shows ShopDesc entry 34;
    /// failure shows the error dialog. Both return to the coins tab.
    /// </summary>
    public void Restore()
    {
        System.Action<bool> callback = success =>
        {
            int answerIndex = 34;
            SuccessMenu.SUCCESS_TYPE t = SuccessMenu.SUCCESS_TYPE.COINS;
            if (success)
            {
                Upgrade.doubleCoins = true;
            }

            const int backTab = 2;

            if (success)
            {
                String[] parts = ShopDesc.list[answerIndex].description[(int) Localization_APvDZ.language].Split(new char[]{'\n'});
                successMenu.Show(parts[0], parts[1], this, t,
                    5,
                    result => OpenTab(backTab));
            }
            else
            {
                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                    LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                    false, true,
                    false,
                    this,
                    result => OpenTab(backTab));
            }
        };

        // Заглушка на ожидание ответа сервера
        waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT),
            LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST),
            true, false, false, this);

        waitMenu.Restore(callback);
    }

    public void BuyMedals(int value)
    {
        Buy(value, BUY_TYPE.MEDALS);
    }

    /// <summary>
    /// Builds the result callback, shows the waiting dialog, then starts the store purchase for
    /// type.
    /// </summary>
    private void Buy(int value, BUY_TYPE type)
    {
        Action<bool, int> callback = (success, item) =>
        {
            int answerIndex = 0;
            SuccessMenu.SUCCESS_TYPE t = SuccessMenu.SUCCESS_TYPE.UNKNOWN;

            int backTab = 0;

            // Coins use text COINS_10 + value, PRICE_COINS[value] coins and tab 2. Medals use
            // entry 31 + value, MEDAL_PRICE[value] medals and tab 3. Double coins use entry 35,
            // the doubleCoins flag and success value 5. The reward is looked up even on failure,
            // so value must be within the table.
            switch (type)
            {
                case BUY_TYPE.COINS:
                    answerIndex = (int)SHOP_ITEM.COINS_10 + value;
                    t = SuccessMenu.SUCCESS_TYPE.COINS;
                    int coins = CONST.PRICE_COINS[value];
                    if (success)
                    {
                        Upgrade.AddCoins(coins);
                    }
                    backTab = 2;
                    break;
                case BUY_TYPE.MEDALS:
                    answerIndex = 31 + value;
                    t = SuccessMenu.SUCCESS_TYPE.MEDALS;
                    int medals = CONST.MEDAL_PRICE[value];
                    if (success)
                    {
                        Upgrade.AddMedals(medals);
                    }
                    backTab = 3;
                    break;
                case BUY_TYPE.COINS_DOUBLE:
                    answerIndex = 35;
                    t = SuccessMenu.SUCCESS_TYPE.COINS;
                    if (success)
                    {
                        Upgrade.doubleCoins = true;
                    }
                    backTab = 2;
                    value = 5;
                    break;
            }

            if (success)
            {
                String[] parts = ShopDesc.list[answerIndex].description[(int) Localization_APvDZ.language].Split(new char[]{'\n'});
                successMenu.Show(parts[0], parts[1], this, t,
                    value,
                    result => OpenTab(backTab));
            }
            else
            {
                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                    LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                    false, true,
                    false,
                    this,
                    result => OpenTab(type == BUY_TYPE.COINS_DOUBLE ? 5 : backTab));
            }
        };

        // Заглушка на ожидание ответа сервера
        waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT),
            LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST),
            true, false, false, this);

        // Coin items are cast straight from value; medal items are counted from MEDAL_1.
        switch (type)
        {
            case BUY_TYPE.COINS:
                waitMenu.BuyItem((APvDZ_ITEM)value, callback);
                break;
            case BUY_TYPE.MEDALS:
                waitMenu.BuyItem(value + APvDZ_ITEM.MEDAL_1, callback);
                break;
            case BUY_TYPE.COINS_DOUBLE:
                waitMenu.BuyItem(APvDZ_ITEM.DOUBLE, callback);
                break;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Updates the powerup and upgrade badges for the new coin total, hiding each badge's parent
    /// when its count is 0.
    /// </summary>
    protected override void OnChangeCoins(int value)
    {
        base.OnChangeCoins(value);
        int shopCount = Upgrade.GetShopEnabledSpecCount(value);
        powerupCount.transform.parent.gameObject.SetActive(shopCount > 0);
        powerupCount.text = shopCount.ToString();
        shopCount = Upgrade.GetShopEnabledPlantCount(value);
        upgradeCount.transform.parent.gameObject.SetActive(shopCount > 0);
        upgradeCount.text = shopCount.ToString();
    }

    #endregion


    public void ResetProgress()
    {
        Upgrade.Reset();
        // DeleteAll also removes the social reward keys, so the like and follow rows show again
        // when the coins tab is refreshed.
        PlayerPrefs.DeleteAll();
        shopPlantsTab.OnEnable();
        shopPowerupsTab.OnEnable();
        shopCoinsTab.OnEnable();
        shopMedalsTab.OnEnable();
        shopSalesTab.OnEnable();
    }

    public void SetupSalesTabButton()
    {
        // With a sale count of zero the badge is hidden and the button is not interactable.
        int saleCount = Upgrade.GetSaleCount();
        if (saleCount > 0)
        {
            this.saleCount.transform.parent.gameObject.SetActive(true);
            this.saleCount.text = Upgrade.GetSaleCount().ToString();
            salesTabButton.interactable = true;
        }
        else
        {
            this.saleCount.transform.parent.gameObject.SetActive(false);
            salesTabButton.interactable = false;
        }
    }

    /// <summary>
    /// Offline, this shows a message and sends no request. The check answers asynchronously, and
    /// the 400-coin reward is paid once, guarded by the apvdz_fb_like key, which also hides the
    /// like row in ShopCoinsTab.
    /// </summary>
    public void LikeFB()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            waitMenu.Show(
                LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE),
                false, true,
                false,
                null,
                answer => { });
            return;
        }

        RequestsServer.Instance.CheckLike(result =>
        {
            if (result)
            {
                if (!PlayerPrefs.HasKey("apvdz_fb_like"))
                {
                    PlayerPrefs.SetInt("apvdz_fb_like", 1);

                    Upgrade.AddCoins(400);

                    // Unity's overloaded null check skips the refresh if this menu was destroyed
                    // before the answer arrived.
                    if (this != null)
                    {
                        shopFreeCoinsTab.OnEnable();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Same flow as LikeFB, keyed on apvdz_tw_follow, which hides the follow row.
    /// </summary>
    public void FollowTW()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            waitMenu.Show(
                LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE),
                false, true,
                false,
                null,
                answer => { });
            return;
        }

        RequestsServer.Instance.CheckTwitterFollow(result =>
        {
            if (result)
            {
                if (!PlayerPrefs.HasKey("apvdz_tw_follow"))
                {
                    PlayerPrefs.SetInt("apvdz_tw_follow", 1);

                    Upgrade.AddCoins(400);

                    if (this != null)
                    {
                        shopFreeCoinsTab.OnEnable();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Gives waitMenu to PAI_ADV. When a Vungle or Unity Ads advert is ready it shows one and hides
    /// the waiting dialog; otherwise it replaces the dialog with a no-ads message.
    /// </summary>
    public void GetFreeCoins()
    {
        PAI_ADV._waitmenu = waitMenu;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            waitMenu.Show(
                LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE),
                false, true,
                false,
                null,
                answer => { });
            return;
        }

        // Заглушка на ожидание ответа сервера
        waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT),
            LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST),
            true, false, false, this);

        Debug.Log("Vungle play " + Vungle.isAdvertAvailable());

        #region Показать рекламу или сообщение о её отсутствии

        if (Vungle.isAdvertAvailable() ||
            (UnityEngine.Advertisements.Advertisement.isSupported &&
             UnityEngine.Advertisements.Advertisement.isInitialized &&
             UnityEngine.Advertisements.Advertisement.IsReady()))
        {
            PAI_ADV.ShowAdv(PAI_ADV.Adv_Type.FreeCoins_shop);
            waitMenu.SetActive(false);
        }
        else
        {
            waitMenu.Show(
                LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                LocalizedTexts.GetValue(TEXT_ID.ADS_NO_DATA),
                false, true,
                false,
                null,
                r => waitMenu.SetActive(false));
        }

        #endregion
    }
}
