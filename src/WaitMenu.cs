using System;
using UnityEngine;
using UnityEngine.UI;

public class WaitMenu : BaseMenu
{
	public Text caption;
	public Text text;
	public GameObject picture; // picture or spinner
	public GameObject dismissButton; // answers false
	public GameObject acceptButton; // answers true
	public Image camoline;

	private Action<bool> _callback;

	// Reads the purchase module's product list, which stays null while the store can't serve.
	private class Store : AM_Purchase
	{
		public static bool ready
		{
			get { return _items != null; }
		}
	}

	public void Show(string caption, string text, bool showPicture, bool showDismiss, bool showAccept, BaseMenu backMenu, Action<bool> callback = null)
	{
		this.caption.text = caption;
		this.text.text = text;
		picture.SetActive(showPicture);
		dismissButton.SetActive(showDismiss);
		acceptButton.SetActive(showAccept);
		_callback = callback;
		OpenWithBack(backMenu);
	}

	public void Answer(bool result)
	{
		Action<bool> callback = _callback;
		_callback = null;
		base.ClickBackButton();
		if (callback != null)
			callback(result);
	}

	public override void ClickBackButton()
	{
		// Back dismisses a question or message; a "please wait" ignores it.
		if (dismissButton.activeSelf || acceptButton.activeSelf)
			Answer(false);
	}

	public void BuyItem(APvDZ_ITEM item, Action<bool, int> callback)
	{
		if (!Store.ready)
		{
			callback(false, -1);
			return;
		}
		APvDZ_Purchase.BuyItem(item, callback);
	}

	public void Restore(Action<bool> callback)
	{
		if (APvDZ_Purchase.Restore(callback) != AM_BUY_ERROR.OK)
			callback(false);
	}
}
