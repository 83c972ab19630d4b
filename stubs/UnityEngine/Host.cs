// Stands in for the Unity player: the frame loop (Host), Time, Screen, Input, Application and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		public static float deltaTime = 0.05f;
		public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static List<string> log = new List<string>();
		public static List<string> openedUrls = new List<string>();
		public static bool quitCalled;
		public static string scene;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<RectTransform> layoutQueue = new List<RectTransform>();
		static List<Action> later = new List<Action>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingScene;
		static bool backPending, tapPending;
		internal static bool backDown;
		internal static Touch[] touches = new Touch[0];

		public static void Frame()
		{
			Time.frameCount++;
			backDown = backPending;
			backPending = false;
			touches = tapPending ? new[] { new Touch { phase = TouchPhase.Began } } : new Touch[0];
			tapPending = false;
			var actions = later;
			later = new List<Action>();
			foreach (var a in actions) a();

			var live = Live();
			foreach (var b in live)
				if (b.on && !b.started) { b.started = true; b.Message("Start"); }
			foreach (var b in live)
				if (b.on && b.started) b.Message("Update");
			foreach (var c in coroutines.ToArray())
			{
				if (c.wait is WaitForEndOfFrame || c.frame >= Time.frameCount) continue;
				var www = c.wait as WWW;
				if (www != null) www.Wait();
				c.Step();
			}
			foreach (var b in Live())
				if (b.on && b.started) b.Message("LateUpdate");
			var layout = layoutQueue.ToArray();
			layoutQueue.Clear();
			foreach (var r in layout) LayoutRebuilder.Rebuild(r);
			foreach (var c in coroutines.ToArray())
				if (c.wait is WaitForEndOfFrame && coroutines.Contains(c)) c.Step();

			if (pendingScene != null)
			{
				var name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			var dead = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (var o in dead) Object.DestroyNow(o);
			backDown = false;
			touches = new Touch[0];
			Time.fixedTime += Time.deltaTime;
		}
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Later(Action a) { later.Add(a); }

		public static void Pause(bool paused) { foreach (var b in Live()) b.Message("OnApplicationPause", paused); }
		public static void Quit() { foreach (var b in Live()) b.Message("OnApplicationQuit"); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			foreach (var go in Roots())
				if (!go.keep) Object.DestroyNow(go);
			scene = name;
			build();
		}

		// The device back key: Input.GetKeyDown(KeyCode.Escape) is true during the next frame.
		public static void Back() { backPending = true; }
		// A finger touches the screen: one touch in phase Began during the next frame.
		public static void Tap() { tapPending = true; }

		static List<GameObject> Visible()
		{
			var list = new List<GameObject>();
			foreach (var go in Roots()) Walk(go, list);
			return list;
		}
		static void Walk(GameObject go, List<GameObject> into)
		{
			if (!go.activeInHierarchy) return;
			into.Add(go);
			foreach (var t in go.transform.children) Walk(t.gameObject, into);
		}
		static List<GameObject> Roots() { return objects.FindAll(go => (object)go.transform.m_Parent == null); }

		// The vertices a UI graphic emits for drawing.
		public static List<UIVertex> Vertices(Graphic g) { return g.Vertices(); }

		// Enabled behaviours on active objects, in scene order.
		static List<MonoBehaviour> Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in Visible())
				foreach (var c in go.comps)
				{
					var b = c as MonoBehaviour;
					if (b != null && b.on) list.Add(b);
				}
			return list;
		}

		public static void Reset()
		{
			// Teardown may make objects (a singleton touched in OnDestroy): those go too.
			for (var roots = Roots(); roots.Count > 0; roots = Roots())
				foreach (var go in roots) Object.DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			layoutQueue.Clear();
			later.Clear();
			log.Clear();
			openedUrls.Clear();
			pendingScene = null;
			scene = null;
			backPending = tapPending = backDown = quitCalled = false;
			touches = new Touch[0];
			reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			deltaTime = 0.05f;
			Time.fixedTime = 0;
			Time.timeScale = 1;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>
		/// Unity measures deltaTime from the real frame time, but here it is the fixed
		/// Host.deltaTime times timeScale, so every frame is equally long (0.05 s at scale 1).
		/// </summary>
		public static float deltaTime { get { return Host.deltaTime * timeScale; } }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, where Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public enum TouchPhase { Began }
	public struct Touch
	{
		public TouchPhase phase { get; internal set; }
	}
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static int touchCount { get { return Host.touches.Length; } }
		public static Touch[] touches { get { return Host.touches; } }
		/// <summary>
		/// Only Escape is known, and it is true only in the frame after Host.Back; Unity reads
		/// every key from the keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Host.backDown; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static NetworkReachability internetReachability { get { return Host.reachability; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// Only records the call in Host.quitCalled and the frame loop keeps running, whereas a
		/// Unity player shuts down.
		/// </summary>
		public static void Quit() { Host.quitCalled = true; }
		public static void OpenURL(string url) { Host.openedUrls.Add(url); }
		// Loads at the end of the frame: every root object not kept by DontDestroyOnLoad goes, the scene is built.
		public static void LoadLevelAsync(string levelName) { Host.pendingScene = levelName; }
	}

	public static class Debug
	{
		/// <summary>
		/// Messages go into Host.log instead of the Unity console.
		/// </summary>
		public static void Log(object message) { Host.log.Add(Convert.ToString(message ?? "Null", CultureInfo.InvariantCulture)); }
		public static void LogError(object message) { Host.log.Add("Error: " + Convert.ToString(message ?? "Null", CultureInfo.InvariantCulture)); }
		internal static void LogException(Exception e) { Host.log.Add("Exception: " + e); Console.Error.WriteLine(e); }
	}
}
