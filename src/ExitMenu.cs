/*
 * A menu whose Quit action closes the application.
 */
using UnityEngine;


public class ExitMenu : BaseMenu
{
	public void Quit()
	{
		Application.Quit();
	}
}
