using UnityEngine;

public class MainMenu : BaseMenu
{
	public WaitMenu waitMenu;
	public BaseMenu exitMenu;

	public override void ClickBackButton()
	{
		// Back on the main menu asks whether to quit.
		exitMenu.OpenWithBack(this);
	}
}
