/*
 * Offers a pair of powerups for coins and falls back to an in-app coin pack when coins run short.
 * Show picks the pair through _startIndex, fills both slots from ShopDesc and powerupSprites, and
 * stores an optional callback. Buy turns a slot into a powerup value. _BuyPowerup spends coins and
 * adds counts; if that fails, BuyPlantOrPowerup offers the smallest coin pack that covers the gap,
 * buys it through waitMenu, then retries. The callback gets true after a purchase, and false on
 * back, refusal or a failed store request.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class BuyPowerupMenu : BaseMenu
{
    [Serializable]
    public class Slot
    {
        public Image icon;
        public Text caption, description, price;
    }
    public Slot[] slots;
    public Text coinsCount;
    public Sprite[] powerupSprites;
	public WaitMenu waitMenu;
	public SuccessMenu successMenu;
    private Action<bool> _callback;
    private int _startIndex;

    public void Show(int powerup, BaseMenu backMenu, Action<bool> callback = null)
    {
        OpenWithBack(backMenu);
        _callback = callback;
        // For example, powerup 1 gives _startIndex 1, so the slots show shop entries FIRS_AID+2
        // and +3 with sprites 2 and 3.
        _startIndex = 2 - powerup;
		for (int i = 0; i < 2; i++)
		{
			var popUp = ShopDesc.list[(int)SHOP_ITEM.FIRS_AID + i + _startIndex * 2].description[(int)Localization_APvDZ.language].Split('\n');
			slots[i].caption.text = popUp[0];
			slots[i].description.text = popUp[1];
			slots[i].price.text = ShopDesc.list[(int)SHOP_ITEM.FIRS_AID + i + _startIndex * 2].price;
			slots[i].icon.sprite = powerupSprites[i + _startIndex * 2];
		}

        coinsCount.text = Upgrade.GetCoins().ToString();
    }

    public override void ClickBackButton()
    {
        base.ClickBackButton();
        if(_callback != null)
            _callback(false);
    }

    public void Buy(int value)
    {
        // Slot 0 or 1 plus the pair offset gives the index into PRICE_SPEC and POWERUP_ADD_COUNT.
        BuyPowerup(value + _startIndex * 2);
    }

    private bool _BuyPowerup(int value)
    {
        int price = CONST.PRICE_SPEC[value];
        if (Upgrade.SpendCoins(price))
        {
            for (int i = 0; i < 3; i++)
                Upgrade.AddSpec(i, CONST.POWERUP_ADD_COUNT[i * 7 + value]);
            // With a callback the menu closes before reporting success; without one it stays open.
            if (_callback != null)
            {
                base.ClickBackButton();
                _callback(true);
            }
            return true;
        }
        return false;
    }

    private void BuyPowerup(int value)
    {
        if (!_BuyPowerup(value))
            BuyPlantOrPowerup(value, CONST.PRICE_SPEC[value], _BuyPowerup);
    }

	private void BuyPlantOrPowerup(int value, int price, Func<int, bool> buyFunc)
	{
        // For example, a price of 500 with 320 coins gives dif 180, and the first of the five
        // PRICE_COINS entries of at least 180 is offered; if none is large enough, nothing is
        // shown.
        int dif = price - Upgrade.GetCoins();
		for (int i = 0; i <= 4; i++)
			if (dif <= CONST.PRICE_COINS[i])
			{
				var strs = LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_TEXT).Split('\n');
				// NOT_ENOUGH_TEXT must hold four newline-separated parts, around which the missing
				// amount and the pack size are inserted.
				waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_CAPTION), strs[0] + dif.ToString() + strs[1] + "\n" + strs[2] + CONST.PRICE_COINS[i].ToString() + strs[3], false, true, true, this, (ok) =>
				{
					if (ok)
					{
						System.Action<bool, int> callback = (bool success, int item) =>
						{
							if (success == true)
							{
								waitMenu.SetActive(false);
								// Credits the pack that was bought, indexed by the returned item,
								// then retries the original purchase.
								Upgrade.AddCoins(CONST.PRICE_COINS[item]);
                                buyFunc(value);
							}
							else
							{
								waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL), false, true, false, this, (result) =>
								{
									if (_callback != null)
									{
										base.ClickBackButton();
										_callback(false);
									}
								});
							}
						};

						waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
						// The pack index is cast straight to APvDZ_ITEM, so items 0 to 4 must be
						// the coin packs that line up with PRICE_COINS.
						waitMenu.BuyItem((APvDZ_ITEM)i, callback);
					}
					else if (_callback != null)
					{
						base.ClickBackButton();
						_callback(false);
					}
				});
				break;
			}
	}
}
