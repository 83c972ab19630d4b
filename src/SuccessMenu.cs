/*
 * Shows a result popup with a caption, a text and an optional sprite chosen by type and value,
 * then reports back once when it is closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SuccessMenu : BaseMenu
{
	public enum SUCCESS_TYPE
	{
		UNKNOWN,
		PLANTS,
		POWERUPS,
		COINS,
		MEDALS
	}

	public Text caption;
	public Text text;
	public Image icon;
	// Plants 0..8, powerups 9..15, coins 16..21, medals 22..24.
	public Sprite[] sprites;

	/// <summary>
	/// The first sprite of each SUCCESS_TYPE; for example, POWERUPS with value 2 shows sprites[11].
	/// </summary>
	private static readonly int[] FIRST_SPRITE = { 0, 0, 9, 16, 22 };
	private Action<bool> _callback;

	public void Show(string caption, string text, BaseMenu backMenu, SUCCESS_TYPE type, int value, Action<bool> callback)
	{
		this.caption.text = caption;
		this.text.text = text;
		icon.gameObject.SetActive(type != SUCCESS_TYPE.UNKNOWN);
		if (type != SUCCESS_TYPE.UNKNOWN)
			icon.sprite = sprites[FIRST_SPRITE[(int)type] + value];
		_callback = callback;
		OpenWithBack(backMenu);
	}

	public override void ClickBackButton()
	{
		// Cleared before closing, so a second back press can't call it again.
		Action<bool> callback = _callback;
		_callback = null;
		base.ClickBackButton();
		if (callback != null)
			callback(true);
	}
}
