// The start: does the Unity player's part for the game's scripts. It loads the "interface" scene built by
// SceneBuilder, runs frames and reads commands from standard input:
//   Type.Method args   calls a public method of the scene's component of that type (or named object), or a static one
//   Type.field value   sets a public field or property (instance or static), as the Inspector would
//   frames N | back | alert N | pause | resume | show (print all the front menu's texts again)
// After each line it runs a frame and prints the front menu, the popup, their visible texts (the front menu's only
// when changed) and the new log lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
	static int _logShown;
	// The front menu's texts as last printed: only the ones that changed are printed again.
	static Dictionary<string, string> _shown = new Dictionary<string, string>();
	static BaseMenu _shownMenu;

	public static void Main()
	{
		SceneBuilder.Register();
		Host.LoadScene("interface");
		Host.Frames(2);
		Print();
		string line;
		while (!Host.quitCalled && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			try { Run(line); }
			catch (Exception e)
			{
				if (e is TargetInvocationException) e = e.InnerException;
				Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			}
			Host.Frame();
			Print();
		}
		Host.Quit();
		PrintLog();
		if (Host.quitCalled) Console.WriteLine("application quit");
	}

	static void Run(string line)
	{
		List<string> a = Split(line);
		switch (a[0])
		{
			case "frames": Host.Frames(int.Parse(a[1])); return;
			case "back": Host.Back(); return;
			case "alert": EtceteraAndroid.PressAlertButton(int.Parse(a[1])); return;
			case "pause": Host.Pause(true); return;
			case "resume": Host.Pause(false); return;
			case "show": _shown.Clear(); return;
		}
		int dot = a[0].LastIndexOf('.');
		if (dot < 0) throw new Exception("unknown command " + a[0]);
		string name = a[0].Substring(0, dot), member = a[0].Substring(dot + 1);
		string[] args = a.Skip(1).ToArray();
		Type type = FindType(name);
		object target = null;
		if (type == null || typeof(Component).IsAssignableFrom(type))
		{
			target = Find(name, type);
			if (target == null && type != null && type.GetProperty("Instance", All) != null) target = type.GetProperty("Instance", All).GetValue(null);
			if (target == null && type == null) throw new Exception("no " + name + " in the scene");
			if (target != null) type = target.GetType();
		}
		MethodInfo m = type.GetMethods(All).Where(x => x.Name == member && x.GetParameters().Length >= args.Length
			&& x.GetParameters().Skip(args.Length).All(p => p.IsOptional)).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
		if (m != null)
		{
			if (!m.IsStatic && target == null) throw new Exception("no " + name + " in the scene");
			ParameterInfo[] ps = m.GetParameters();
			object[] values = ps.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			object r = m.Invoke(m.IsStatic ? null : target, values);
			if (r != null && (r is string || r.GetType().IsPrimitive || r.GetType().IsEnum)) Console.WriteLine("= " + r);
			return;
		}
		FieldInfo f = type.GetField(member, All);
		PropertyInfo pr = type.GetProperty(member, All);
		if (f == null && pr == null) throw new Exception(type.Name + " has no public " + member);
		Type t = f != null ? f.FieldType : pr.PropertyType;
		bool isStatic = f != null ? f.IsStatic : pr.GetGetMethod().IsStatic;
		if (!isStatic && target == null) throw new Exception("no " + name + " in the scene");
		if (args.Length > 0)
		{
			if (f != null) f.SetValue(isStatic ? null : target, Parse(args[0], t));
			else pr.SetValue(isStatic ? null : target, Parse(args[0], t));
		}
		Console.WriteLine("= " + (f != null ? f.GetValue(isStatic ? null : target) : pr.GetValue(isStatic ? null : target)));
	}

	static List<string> Split(string line)
	{
		var r = new List<string>();
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i] == ' ') continue;
			int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOf(' ', i);
			if (end < 0) end = line.Length;
			r.Add(line[i] == '"' ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
			i = end;
		}
		return r;
	}

	static Type FindType(string name)
	{
		Assembly[] order = { typeof(BaseMenu).Assembly, typeof(Host).Assembly, typeof(EtceteraAndroid).Assembly };
		return order.SelectMany(x => x.GetTypes()).FirstOrDefault(x => x.Name == name && !x.IsNested);
	}

	// The scene's component of that type, or the first behaviour of the object of that name; shown ones first.
	static Component Find(string name, Type type)
	{
		if (SceneBuilder.canvas == null) return null;
		return SceneBuilder.canvas.GetComponentsInChildren<Component>(true).OrderByDescending(c => c.gameObject.activeInHierarchy)
			.FirstOrDefault(c => type != null ? type.IsInstanceOfType(c) : c.gameObject.name == name && c is MonoBehaviour);
	}

	static object Parse(string s, Type t)
	{
		if (s == "null") return null;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (typeof(Component).IsAssignableFrom(t)) return Find(s, FindType(s)) ?? Find(s, null);
		if (t == typeof(object)) return s;
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static void Print()
	{
		if (BaseMenu.activeMenu != _shownMenu) _shown.Clear();
		_shownMenu = BaseMenu.activeMenu;
		Show("menu", BaseMenu.activeMenu, _shown);
		Show("popup", BaseMenu.activePopupMenu, new Dictionary<string, string>());
		if (EtceteraAndroid.pendingAlert != null) Console.WriteLine("alert: " + EtceteraAndroid.pendingAlert);
		PrintLog();
	}

	static void PrintLog()
	{
		for (; _logShown < Host.log.Count; _logShown++) Console.WriteLine("log: " + Host.log[_logShown]);
	}

	static void Show(string what, BaseMenu menu, Dictionary<string, string> shown)
	{
		if (menu == null) return;
		Console.WriteLine(what + ": " + menu.GetType().Name + (string.Equals(menu.gameObject.name, menu.GetType().Name, StringComparison.OrdinalIgnoreCase) ? "" : " (" + menu.gameObject.name + ")"));
		foreach (Text text in menu.GetComponentsInChildren<Text>(false))
		{
			string path = PathOf(text.transform, menu.transform), old;
			if (text.text == "" || shown.TryGetValue(path, out old) && old == text.text) continue;
			shown[path] = text.text;
			Console.WriteLine("  " + path + ": " + text.text.Replace("\n", " / "));
		}
	}

	static string PathOf(Transform t, Transform top)
	{
		string p = t.gameObject.name;
		for (t = t.parent; t != null && t != top; t = t.parent) p = t.gameObject.name + "/" + p;
		return p;
	}
}
