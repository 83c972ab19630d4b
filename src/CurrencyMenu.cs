/*
 * Keeps the coin and medal labels current: Start shows the present values and subscribes to
 * Upgrade's change events, and OnDestroy unsubscribes so those events stop reaching a destroyed
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyMenu : BaseMenu
{
	public Text coinsCount;
	public Text medalsCount;

	public virtual void Start()
	{
		OnChangeCoins(Upgrade.GetCoins());
		Upgrade.onChangeCoins += OnChangeCoins;

		OnChangeMedals(Upgrade.GetMedals());
		Upgrade.onChangeMedals += OnChangeMedals;
	}

	public virtual void OnDestroy()
	{
		Upgrade.onChangeCoins -= OnChangeCoins;
		Upgrade.onChangeMedals -= OnChangeMedals;
	}

	protected virtual void OnChangeCoins(int value)
	{
		coinsCount.text = value.ToString();
	}

	protected virtual void OnChangeMedals(int value)
	{
		medalsCount.text = value.ToString();
	}
}
