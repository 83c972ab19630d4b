// Stands in for the Unity engine's object model: Object (fake null, Instantiate, deferred Destroy),
// Component, MonoBehaviour (messages found by name, coroutines) and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		string m_Name;
		[NonSerialized] internal bool destroyed;
		// A component's name is its GameObject's.
		public string name
		{
			get { var c = this as Component; return c != null ? c.go.name : m_Name; }
			set { var c = this as Component; if (c != null) c.go.name = value; else m_Name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return (object)b == null || b.destroyed;
			if ((object)b == null) return a.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Components clone their whole GameObject; other objects (textures) copy themselves.
		public static Object Instantiate(Object original)
		{
			var c = original as Component;
			if (c != null) return (Object)Cloner.Clone(c.gameObject)[c];
			var copy = original.Copy();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		internal virtual Object Copy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }
		// A component's own copy of a shared asset (Renderer.material, MeshFilter.mesh), made on first use and kept.
		internal static T Own<T>(ref T instance, ref T shared) where T : Object, new()
		{
			if ((object)instance == null)
				instance = shared = (object)shared != null ? (T)shared.Copy() : new T();
			return instance;
		}

		public static void Destroy(Object obj) { if ((object)obj != null) Host.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(GameObject target) { target.keep = true; }

		// Destroys at once: OnDisable for the whole subtree, then OnDestroy for awakened behaviours. Assets
		// (textures) are only marked.
		internal static void DestroyNow(Object obj)
		{
			var go = obj as GameObject;
			if (go == null) obj.destroyed = true;
			if (obj.destroyed) return;
			var comps = new List<Component>();
			go.Collect(comps);
			foreach (var c in comps)
			{
				var b = c as MonoBehaviour;
				if (b == null) continue;
				Host.coroutines.RemoveAll(r => (object)r.owner == b);
				if (b.on) { b.on = false; b.Message("OnDisable"); }
			}
			foreach (var c in comps)
			{
				var b = c as MonoBehaviour;
				if (b != null && b.awoken) b.Message("OnDestroy");
				c.destroyed = c.go.destroyed = true;
				Host.objects.Remove(c.go);
			}
			go.transform.SetParentRaw(null);
		}
	}
#pragma warning restore 660, 661

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public class MonoBehaviour : Component
	{
		[NonSerialized] internal bool awoken, on, started;
		// Sends OnEnable or OnDisable when "active in the hierarchy" changes (nothing disables a behaviour).
		internal void Sync()
		{
			bool want = !destroyed && awoken && go.activeInHierarchy;
			if (want == on) return;
			on = want;
			Message(want ? "OnEnable" : "OnDisable");
		}

		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		// Calls the most derived method of that name (any access) that takes the arguments.
		internal void Message(string name, params object[] args)
		{
			MethodInfo m;
			var key = Tuple.Create(GetType(), name);
			if (!methods.TryGetValue(key, out m))
			{
				for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == args.Length) m = mi;
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// Runs the body up to its first yield now; the host resumes it. Refused on an inactive object, as Unity does.
		public void StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
				Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
			else
				new Coroutine { owner = this, routine = routine }.Step();
		}
	}

	sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal void Step()
		{
			Host.coroutines.Remove(this);
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || owner.destroyed || !owner.gameObject.activeInHierarchy) return;
			wait = routine.Current;
			frame = Time.frameCount;
			Host.coroutines.Add(this);
		}
	}

	public sealed class WaitForEndOfFrame { }

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}

	// AddComponent adds the required component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
