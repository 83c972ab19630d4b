/*
 * Tests the menu rules on a scene built by SceneBuilder.Build(false): one front menu, one popup
 * that replaces the one before, the back key closing the front popup, and how WaitMenu answers its
 * callback; then the Slow effect and the Test script. Each test starts from a reset host and its
 * own preferences file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu rules, WaitMenu's answers and fallbacks, the slow effect and the collision test script.
public class MenuTests
{
	public MenuTests()
	{
		Host.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	}

	static void Start()
	{
		// Builds the scene and runs one frame so its menus have started.
		SceneBuilder.Build(false);
		Host.Frame();
	}

	[Fact]
	public void FrontMenuPopupReplacementAndBackKey()
	{
		Start();
		MainMenu main = MenuController.GetMenu<MainMenu>();
		ShopMenu shop = MenuController.GetMenu<ShopMenu>();
		WaitMenu wait = MenuController.GetMenu<WaitMenu>();
		SuccessMenu success = MenuController.GetMenu<SuccessMenu>();
		Assert.Same(main, BaseMenu.activeMenu);

		shop.OpenWithBack(main);
		// Opening a menu with a back menu hides that back menu; a popup later shown over the shop
		// leaves it visible and in front.
		Assert.False(main.gameObject.activeSelf);
		wait.Show("Wait", "Please wait", true, false, false, shop);
		Assert.Same(wait, BaseMenu.activePopupMenu);
		Assert.Same(shop, BaseMenu.activeMenu);
		Assert.True(shop.gameObject.activeSelf);

		// A popup replaces the popup before it; the back key closes only the front one.
		success.Show("Done", "Bought", shop, SuccessMenu.SUCCESS_TYPE.PLANTS, 0, null);
		Assert.False(wait.gameObject.activeSelf);
		Host.Back();
		Host.Frame();
		Assert.False(success.gameObject.activeSelf);
		Assert.Null(BaseMenu.activePopupMenu);
		Assert.Same(shop, BaseMenu.activeMenu);

		Host.Back();
		Host.Frame();
		Assert.False(shop.gameObject.activeSelf);
		Assert.Same(main, BaseMenu.activeMenu);
		Assert.True(main.gameObject.activeSelf);
	}

	[Fact]
	public void WaitMenuAnswersAfterReopeningItsBackMenu()
	{
		Start();
		MainMenu main = MenuController.GetMenu<MainMenu>();
		WaitMenu wait = MenuController.GetMenu<WaitMenu>();
		List<string> answers = new List<string>();
		// Records the answer, whether the wait menu is still showing and whether the main menu is
		// in front, all at callback time.
		Action<bool> record = r => answers.Add(r + " " + wait.gameObject.activeSelf + " " + (BaseMenu.activeMenu == main));

		wait.Show("Buy?", "For coins", false, true, true, main, record);
		Assert.True(wait.dismissButton.activeSelf && wait.acceptButton.activeSelf && !wait.picture.activeSelf);
		wait.Answer(true);

		// "Please wait" ignores the back key; a question takes it as "no".
		wait.Show("Wait", "", true, false, false, main, record);
		Host.Back();
		Host.Frame();
		Assert.True(wait.gameObject.activeSelf);
		wait.Show("Sure?", "", false, true, true, main, record);
		Host.Back();
		Host.Frame();
		// Both answers came after the wait menu hid and main was in front again; the "Please wait"
		// replaced by the question never answered, so there are only two lines.
		Assert.Equal(new[] { "True False True", "False False True" }, answers);
	}

	[Fact]
	public void WaitMenuAnswersItselfWhenTheStoreCannotServe()
	{
		Start();
		WaitMenu wait = MenuController.GetMenu<WaitMenu>();
		FieldInfo items = typeof(AM_Purchase).GetField("_items", BindingFlags.NonPublic | BindingFlags.Static);
		object saved = items.GetValue(null);
		// With no SKU list, both calls answer false straight away, the purchase with item -1;
		// finally puts the list back for later tests.
		items.SetValue(null, null);
		try
		{
			List<string> answers = new List<string>();
			wait.BuyItem(APvDZ_ITEM.DOUBLE, (ok, item) => answers.Add(ok + " " + item));
			wait.Restore(ok => answers.Add(ok.ToString()));
			Assert.Equal(new[] { "False -1", "False" }, answers);
		}
		finally
		{
			items.SetValue(null, saved);
		}
	}

	[Fact]
	public void SlowPlaysItsFourFrameSheet()
	{
		// Show makes a new instance at the point, not the prefab itself.
		Slow slow = Slow.Show(new Vector3(1, 2, 0));
		Assert.NotSame(Prefabs.slow, slow);
		Assert.Equal(new Vector3(1, 2, 0), slow.transform.position);
		List<Vector2> frames = new List<Vector2>();
		for (int i = 0; i < 10; i++)
		{
			Host.Frame();
			Vector2 offset = slow.renderer.material.mainTextureOffset;
			// Only changes of offset are kept, so the first four entries are the frames in play
			// order, the quarters of a two-by-two sheet.
			if (frames.Count == 0 || !frames[frames.Count - 1].Equals(offset)) frames.Add(offset);
		}
		Assert.Equal(new[] { new Vector2(0.5f, 0), new Vector2(0, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f) }, frames.GetRange(0, 4));
	}

	[Fact]
	public void TestLogsWhereEachSegmentEntersTheBox()
	{
		new GameObject("test").AddComponent<Test>();
		Host.Frame();
		// Each entry point is logged with one decimal, as Vector2 prints.
		Assert.Equal(new[] { "(2.0, 3.0)", "(3.0, 3.0)" }, Host.log);
	}
}
