using UnityEngine;
using UnityEngine.UI;

public class AdditionalLifeMenu : BaseMenu
{
    public Image timer; // Circle sprite with fill amount to show time of additional menu
    private float _time;
	public WaitMenu waitMenu;

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        if (value) // show menu?
            _time = 1;
    }

    public void Continue() // Player is agreed for additional life
    {
        SetActive(false);
		ApplicationStatistics.ClickBuyContinue(GameLogic.levelLocationNumber);

        if (Upgrade.SpendMedals(1)) // enough medals?
		{
			ApplicationStatistics.BoughtContinue("Shop", GameLogic.levelLocationNumber);
			GameLogic.ContinueAfterGameOver();
		}
        else // Can't buy more health - show billing menu
        {
			GameLogic.Pause();
			// The game stays paused while the alert is open. The success, cancel and failure paths
			// each unpause.
			Debug.Log(AMAlerts.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_CAPTION), LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_TEXT), 
				new string[] { LocalizedTexts.GetValue(TEXT_ID.CANCEL), LocalizedTexts.GetValue(TEXT_ID.BUY_BUTTON) }, (index) => 
			{
				if (index == 1)
				{
					System.Action<bool, int> callback = (bool success, int item) =>
					{
						if (success == true)
						{
							waitMenu.SetActive(false);
							// Medal items start at MEDAL_1, so MEDAL_1 maps to MEDAL_PRICE[0].
							Upgrade.AddMedals(CONST.MEDAL_PRICE[item - (int)APvDZ_ITEM.MEDAL_1]);
							// Bought medals are added first, then one is spent on the continue.
							Upgrade.SpendMedals(1);
							ApplicationStatistics.BoughtContinue("Shop", GameLogic.levelLocationNumber);
							GameLogic.UnPause();
							GameLogic.ContinueAfterGameOver();
						}
						else
						{
							waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL), false, true, false, this, (result) =>
							{
								Lose();
							});
						}
					};

					waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
					waitMenu.BuyItem(APvDZ_ITEM.STACK, callback);
				}
				else
				{
					GameLogic.UnPause();
					Lose();
				}
			}));
        }
    }

    public override void Update()
    {
        base.Update();

        if (_time > 0) // count down is running?
        {
            // For example, with 5 seconds a 0.02 second frame removes 0.004.
            _time -= Time.deltaTime / CONST.ADDITIONAL_LIFE_TIME;
            if (_time <= 0) // time if over?
            {
                // Afterwards _time stays at or below zero, so Lose runs once.
                Lose();
            }

            timer.fillAmount = 1 - _time;
        }
    }

    private void Lose() // player not agreed to pay for additional life or money not enough
    {
        SetActive(false);
		GameLogic.UnPause();
		GameLogic.GameOver(false);
    }

	/// <summary>
	/// Back is ignored, so the player must choose or wait out the timer.
	/// </summary>
	public override void ClickBackButton() { } // Back button not works
}
