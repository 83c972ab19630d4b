using System;
using UnityEngine;
using UnityEngine.UI;

public class TempUpgradeMenu : BaseMenu
{
	public Text caption;
	public Text text;
	public Text price;
	public Image icon;
	public Sprite[] plantSprites;
	public GameObject[] levels; // marks of the plant's current level

	// Kept after an answer: the menu is reopened with OpenWithBack after a failed coin purchase.
	private Action<bool> _callback;

	public void Show(int plant, int level, string price, BaseMenu backMenu, Action<bool> callback)
	{
		string[] parts = ShopDesc.list[plant * 2 + 1].description[(int)Localization_APvDZ.language].Split('\n');
		caption.text = parts[0];
		text.text = parts[1];
		this.price.text = price;
		icon.sprite = plantSprites[plant];
		for (int i = 0; i < levels.Length; i++)
			levels[i].SetActive(i < level);
		_callback = callback;
		OpenWithBack(backMenu);
	}

	public void Answer(bool result)
	{
		base.ClickBackButton();
		_callback(result);
	}

	public override void ClickBackButton()
	{
		Answer(false);
	}
}
