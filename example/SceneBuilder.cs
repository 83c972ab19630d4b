// Stands in for the game's scenes ("interface" and the level), which are not in the files: it builds
// in code the objects they hold and registers the builders with the engine stand-in's host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes a Canvas with one inactive object per menu and names them. It fills their null
/// public fields through Fill and Make, wires the shop tabs, map buttons and achievement slots,
/// then adds a MenuController and switches the canvas on.
/// </summary>
public static class SceneBuilder
{
	public const string Level = "level";

	// Arrays the code indexes past a few elements ("Type.field" or "field"); any other array gets 3.
	static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
	{
		{ "buttons", 120 }, { "bossAvatars", 5 }, { "locationLocks", 4 }, { "buttonIcons", 2 }, { "buttonIconSprites", 5 },
		{ "proposalSprites", 36 }, { "winOrLose", 4 }, { "HotDealMenu.slots", 5 }, { "plantIconSprites", 10 },
		{ "coinsSprites", 4 }, { "bannerSprites", 5 }, { "toDisable", 4 }, { "icons", 4 }, { "FBMenu.slots", 4 },
		{ "tabGameObjects", 6 }, { "tabContainers", 6 }, { "scrollRects", 6 }, { "powerupSprites", 6 },
		{ "BuyPowerupMenu.slots", 2 }, { "ShopCoinsTab.slots", 6 }, { "description", 2 }, { "adsButtons", 3 }, { "shopFreeCoinsTab.slots", 3 },
		{ "flags", 120 }, { "sprites", 25 }, { "ShopPlantsTab.slots", 9 }, { "ShopPowerupsTab.slots", 7 }, { "ShopPlantsSlot.icons", 2 },
		{ "plantSprites", 7 }, { "levels", 2 }, { "deals", 2 },
		{ "achievementSprites", Enum.GetValues(typeof(ACHIEVEMENT)).Length },
		{ "AchievementsTab.slots", Enum.GetValues(typeof(ACHIEVEMENT)).Length },
	};
	// Objects whose parent the code shows, hides or reorders, so they sit on an object of their own.
	static readonly string[] Boxed = { "shopCount", "powerupCount", "upgradeCount", "saleCount", "buttonIcons", "friendAvatars" };
	/// <summary>
	/// AddMenu sets popup on menus of these types, so BaseMenu.SetActive keeps them over the full
	/// menu instead of replacing it.
	/// </summary>
	static readonly Type[] Popups = { typeof(WaitMenu), typeof(SuccessMenu), typeof(HotDealMenu), typeof(BuyPowerupMenu),
		typeof(AdditionalLifeMenu), typeof(AchievementsNewWindow), typeof(TempUpgradeMenu), typeof(ExitMenu), typeof(BriefingMenu) };

	/// <summary>
	/// Menus of the current build in the order they were added; Make reads it to resolve menu-typed
	/// fields.
	/// </summary>
	static List<BaseMenu> _menus;
	/// <summary>
	/// Root of the latest build, replaced by each Build; Example.Find returns null while it is
	/// unset.
	/// </summary>
	public static GameObject canvas;

	/// <summary>
	/// Must run before Host.LoadScene; "05_final" builds nothing.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("interface", () => Build(false));
		Host.RegisterScene(Level, () => Build(true));
		Host.RegisterScene("05_final", () => { });
	}

	// The scene's menus in MenuController order: index 2 is the map in the interface scene.
	public static MenuController Build(bool level)
	{
		// The canvas stays inactive while everything is filled, so the components' Awake waits
		// until it is switched on at the end.
		canvas = new GameObject("Canvas");
		canvas.AddComponent<RectTransform>();
		canvas.SetActive(false);
		_menus = new List<BaseMenu>();
		var types = level
			? new[] { typeof(GameMenu), typeof(BaseMenu), typeof(WinLoseMenu), typeof(AdditionalLifeMenu), typeof(AchievementsNewWindow),
				typeof(BuyPowerupMenu), typeof(TempUpgradeMenu) }
			: new[] { typeof(MainMenu), typeof(BaseMenu), typeof(LevelSelectMenu), typeof(BriefingMenu), typeof(AchievementsMenu),
				typeof(ExitMenu), typeof(HotDealMenu) };
		foreach (Type t in types.Concat(new[] { typeof(ShopMenu), typeof(SuccessMenu), typeof(WaitMenu), typeof(WaitMenu), typeof(WaitMenu), typeof(WaitMenu) }))
			AddMenu(canvas, t);
		// One name per WaitMenu, in the order they were added; waits[w++] needs exactly four
		// WaitMenus in the list.
		string[] waits = { "waitMenu", "healthMenu", "proposalMenu", "openLocationWindow" };
		int w = 0;
		foreach (BaseMenu m in _menus)
		{
			if (m.GetType() == typeof(WaitMenu)) m.gameObject.name = waits[w++];
			// The plain BaseMenu, index 1 in both scenes, becomes the loading menu.
			if (m.GetType() == typeof(BaseMenu)) m.gameObject.name = "loadingMenu";
		}
		// Filling starts only after every menu exists and is named, so Make can point menu fields
		// at these menus instead of creating new ones.
		foreach (BaseMenu m in _menus.ToArray()) Fill(m, m.gameObject, 0);

		ShopMenu shop = _menus.OfType<ShopMenu>().First();
		shop.shopCoinsTab.startIndex = SHOP_ITEM.COINS_10;
		Component[] tabs = { shop.shopPlantsTab, shop.shopPowerupsTab, shop.shopCoinsTab, shop.shopMedalsTab, shop.shopFreeCoinsTab, shop.shopSalesTab };
		// Each tab's toggle lists that tab and the scroll view at the same index; tabGameObjects
		// and scrollRects both get 6 entries from Sizes, one per tab here.
		for (int i = 0; i < tabs.Length; i++) shop.tabGameObjects[i].list = new[] { tabs[i].gameObject, shop.scrollRects[i].gameObject };
		shop.OpenTab(0);
		// The sales tab's deal panels: a message over one reopens it as a popup, keeping the shop in front.
		foreach (HotDealMenu deal in shop.shopSalesTab.deals) deal.popup = true;
		foreach (WinLoseMenu wl in _menus.OfType<WinLoseMenu>()) Child(wl.hint, "arrow");
		// Each level button has its own place on the map: 30 a row, one row per location.
		foreach (LevelSelectMenu map in _menus.OfType<LevelSelectMenu>())
			for (int i = 0; i < map.buttons.Length; i++)
			{
				RectTransform r = map.buttons[i].GetComponent<RectTransform>();
				// Example: button 37 sits in column 7 and row 1, so its anchor is (7.5/30, 1.5/4)
				// = (0.25, 0.375); 120 buttons fill the 4 rows.
				r.anchorMin = r.anchorMax = new Vector2((i % 30 + 0.5f) / 30, (i / 30 + 0.5f) / 4);
			}
		foreach (AchievementsMenu am in _menus.OfType<AchievementsMenu>())
		{
			// adsButtons has 3 entries from Sizes; only entries 1 and 2 get a counter.
			for (int i = 1; i < 3; i++) Child(am.adsButtons[i], "counter").AddComponent<Text>().text = "Videos\n000";
			for (int i = 0; i < am.achievementsTab.slots.Length; i++)
			{
				AchievementsSlot s = am.achievementsTab.slots[i];
				// slots has one entry per ACHIEVEMENT, so a slot's index equals its achievement's
				// value.
				s.index = i;
				// toDisable has 4 entries; entries 2 and 3 become ButtonOnlyLeft buttons with a
				// child named posted.
				for (int k = 2; k < 4; k++) { s.toDisable[k].AddComponent<ButtonOnlyLeft>(); Child(s.toDisable[k], "posted"); }
			}
		}

		GameObject root = Child(canvas, "MenuController");
		MenuController controller = root.AddComponent<MenuController>();
		// The controller is added last and gets the menus in build order, after all of them are
		// filled.
		controller.menus = _menus.ToArray();
		canvas.SetActive(true);
		return controller;
	}

	static void AddMenu(GameObject canvas, Type t)
	{
		// The lowercase first letter turns ShopMenu into shopMenu, so Make finds it for a field of
		// that name.
		GameObject go = Child(canvas, char.ToLower(t.Name[0]) + t.Name.Substring(1));
		go.SetActive(false);
		BaseMenu m = (BaseMenu)go.AddComponent(t);
		m.popup = Popups.Contains(t);
		_menus.Add(m);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.parent = parent.transform;
		return go;
	}

	// Fills the null public fields of a scene object as the Inspector would have them.
	public static void Fill(object owner, GameObject go, int depth)
	{
		// Only public instance fields are filled; private and static ones keep their values.
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object v = f.GetValue(owner);
			// These two fields get the owner's own object rather than a new child.
			if (f.Name == "rectTransform" || f.Name == "gameObject")
				f.SetValue(owner, f.Name == "gameObject" ? (object)go : go.transform);
			else if (t.IsArray && Fillable(t.GetElementType()))
			{
				int n;
				// Lookup order: object name plus field, then type name plus field, then the field
				// alone, else 3. Example: an object named shopFreeCoinsTab matches
				// "shopFreeCoinsTab.slots" = 3 before any type key.
				if (!Sizes.TryGetValue(go.name + "." + f.Name, out n) && !Sizes.TryGetValue(owner.GetType().Name + "." + f.Name, out n)
					&& !Sizes.TryGetValue(f.Name, out n)) n = 3;
				// An array already set keeps its length, and only its null entries are filled.
				Array a = (Array)v ?? Array.CreateInstance(t.GetElementType(), n);
				for (int i = 0; i < a.Length; i++)
					if (a.GetValue(i) == null) a.SetValue(Make(t.GetElementType(), f.Name + "[" + i + "]", f.Name, go, depth), i);
				f.SetValue(owner, a);
			}
			else if (v == null && Fillable(t))
				f.SetValue(owner, Make(t, f.Name, f.Name, go, depth));
		}
	}

	static bool Fillable(Type t)
	{
		// Other types, such as strings, numbers and lists, stay null.
		return typeof(GameObject) == t || typeof(Component).IsAssignableFrom(t) || typeof(Sprite) == t || typeof(Texture).IsAssignableFrom(t)
			|| (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(BaseMenu).Assembly);
	}

	static object Make(Type t, string name, string field, GameObject parent, int depth)
	{
		// A menu field never creates a menu. It takes the menu named like the field, else one of
		// exactly that type, else a subclass, and it may get null. Fields named deals are
		// excluded, so the sales tab gets its own HotDealMenu panels.
		if (typeof(BaseMenu).IsAssignableFrom(t) && field != "deals")
			return _menus.FirstOrDefault(m => m.gameObject.name == field && t.IsInstanceOfType(m))
				?? _menus.FirstOrDefault(m => m.GetType() == t) ?? _menus.FirstOrDefault(m => t.IsInstanceOfType(m));
		if (typeof(Sprite) == t || typeof(Texture).IsAssignableFrom(t)) return Activator.CreateInstance(t, true);
		// For these fields an object named like "buttonIcons[0]Box" sits between the parent and
		// the new object.
		if (Boxed.Contains(field)) parent = Child(parent, name + "Box");
		GameObject go = Child(parent, name);
		if (t == typeof(GameObject)) return go;
		if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
		if (!typeof(Component).IsAssignableFrom(t))
		{
			object o = Activator.CreateInstance(t);
			// A serializable class gets a new instance whose fields are filled against the new
			// child.
			Fill(o, go, depth + 1);
			return o;
		}
		Component c = go.AddComponent(t);
		if (c is ParticleSystem || c is Animation) go.AddComponent<AudioSource>();
		// Only the game's own components are filled, and only up to depth 8, which stops a chain
		// of component fields from nesting forever.
		if (t.Assembly == typeof(BaseMenu).Assembly && depth < 8) Fill(c, go, depth + 1);
		return c;
	}
}
