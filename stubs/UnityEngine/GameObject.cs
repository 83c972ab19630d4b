// Stands in for the Unity engine's scene graph: GameObject (components, SetActive with OnEnable/OnDisable through
// the subtree), Transform and RectTransform (hierarchy, local/world values, anchors), and the Instantiate cloner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable SYSLIB0050
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool self = true, keep;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			if (withTransform) Attach(new Transform());
			Host.objects.Add(this);
		}
		internal void Attach(Component c) { c.go = this; comps.Add(c); }

		public Transform transform { get { return (Transform)comps[0]; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !self) return false;
				var p = transform.m_Parent;
				return (object)p == null || p.go.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Activate(this);
		}

		// After activeInHierarchy may have changed under g: Awake once when active, OnEnable/OnDisable, coroutines
		// stopped when inactive. Re-entrant: every step rereads the live state.
		internal static void Activate(GameObject g)
		{
			foreach (var c in g.comps.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (!g.activeInHierarchy) Host.coroutines.RemoveAll(r => (object)r.owner == b);
				else if (!b.awoken) { b.awoken = true; b.Message("Awake"); }
				b.Sync();
			}
			foreach (var t in g.transform.children.ToArray()) Activate(t.go);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (type == typeof(RectTransform)) return ToRect();
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			var b = c as MonoBehaviour;
			if (b != null && activeInHierarchy) { b.awoken = true; b.Message("Awake"); b.Sync(); }
			return c;
		}

		// A UI object's RectTransform takes the place of its Transform, keeping parent, children and local values.
		RectTransform ToRect()
		{
			var old = transform;
			var rt = old as RectTransform;
			if (rt != null) return rt;
			rt = new RectTransform { go = this, m_Parent = old.m_Parent, children = old.children, m_Euler = old.m_Euler, m_Scale = old.m_Scale };
			comps[0] = rt;
			if ((object)old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
			foreach (var ch in rt.children) ch.m_Parent = rt;
			rt.LocalPos = old.m_Pos;
			old.destroyed = true;
			return rt;
		}

		internal Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var all = new List<Component>();
			Collect(all, includeInactive);
			return all.OfType<T>().ToArray();
		}
		internal void Collect(List<Component> into, bool includeInactive = true)
		{
			if (!includeInactive && !activeInHierarchy) return;
			into.AddRange(comps);
			foreach (var t in transform.children) t.go.Collect(into, includeInactive);
		}
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 m_Pos, m_Euler, m_Scale = new Vector3(1, 1, 1);

		internal virtual Vector3 LocalPos { get { return m_Pos; } set { m_Pos = value; } }
		public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }
		/// <summary>
		/// Private here, while Unity lets scripts read lossyScale.
		/// </summary>
		Vector3 lossyScale { get { return (object)m_Parent == null ? m_Scale : Mul(m_Parent.lossyScale, m_Scale); } }

		// Rotations are kept as Euler angles; a child's world angles are its parent's plus its own.
		public Vector3 eulerAngles
		{
			get
			{
				// Adding Euler angles is exact only while every rotation in the chain turns about
				// one shared axis; Unity composes rotations as quaternions, so nesting rotations
				// about several axes gives other world angles there.
				var e = (object)m_Parent == null ? m_Euler : m_Parent.eulerAngles + m_Euler;
				return new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
			}
			set { m_Euler = (object)m_Parent == null ? value : value - m_Parent.eulerAngles; }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos); }
			set { LocalPos = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		Vector3 TransformPoint(Vector3 p) { return position + Rotate(eulerAngles, Mul(lossyScale, p), false); }
		Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Rotate(eulerAngles, p - position, true);
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		// Unity's order: about z, then x, then y (undone in reverse).
		static Vector3 Rotate(Vector3 e, Vector3 v, bool inverse)
		{
			if (inverse) return Turn(Turn(Turn(v, -e.y, 1), -e.x, 0), -e.z, 2);
			return Turn(Turn(Turn(v, e.z, 2), e.x, 0), e.y, 1);
		}
		static Vector3 Turn(Vector3 v, float deg, int axis)
		{
			float r = deg * Mathf.PI / 180, c = (float)Math.Cos(r), s = (float)Math.Sin(r);
			if (axis == 2) return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
			if (axis == 0) return new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
			return new Vector3(v.x * c + v.z * s, v.y, -v.x * s + v.z * c);
		}

		// Keeps the world position, rotation and scale, as Unity's setter does.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				var pos = position;
				var rot = eulerAngles;
				var sc = lossyScale;
				SetParentRaw(value);
				eulerAngles = rot;
				if ((object)value != null) { var ps = value.lossyScale; sc = new Vector3(sc.x / ps.x, sc.y / ps.y, sc.z / ps.z); }
				m_Scale = sc;
				position = pos;
				GameObject.Activate(go);
			}
		}
		internal void SetParentRaw(Transform p)
		{
			if ((object)m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if ((object)p != null) p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, while Unity reorders it among the scene's root
			// objects.
			if ((object)m_Parent == null) return;
			var list = m_Parent.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
	}

	// Pivot is the centre. The parent rect is the parent's RectTransform, or the screen for a root.
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		internal Vector2 m_Anchored, m_SizeDelta = new Vector2(100, 100), m_Min = new Vector2(0.5f, 0.5f), m_Max = new Vector2(0.5f, 0.5f);
		internal float m_Z;
		[NonSerialized] internal DrivenTransformProperties driven;

		public Vector2 anchoredPosition { get { return m_Anchored; } set { m_Anchored = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { var old = size; m_SizeDelta = value; Changed(old); } }
		public Vector2 anchorMin { get { return m_Min; } set { var old = size; m_Min = value; Changed(old); } }
		public Vector2 anchorMax { get { return m_Max; } set { var old = size; m_Max = value; Changed(old); } }
		public DrivenTransformProperties drivenProperties { get { return driven; } }

		static Vector2 ParentSize(Transform p)
		{
			var r = p as RectTransform;
			return (object)r != null ? r.size : new Vector2(Screen.width, Screen.height);
		}
		internal Vector2 size
		{
			get
			{
				var ps = ParentSize(m_Parent);
				return new Vector2(ps.x * (m_Max.x - m_Min.x) + m_SizeDelta.x, ps.y * (m_Max.y - m_Min.y) + m_SizeDelta.y);
			}
		}
		Vector2 AnchorPoint
		{
			get
			{
				var ps = ParentSize(m_Parent);
				return new Vector2(ps.x * ((m_Min.x + m_Max.x) / 2 - 0.5f), ps.y * ((m_Min.y + m_Max.y) / 2 - 0.5f));
			}
		}
		internal override Vector3 LocalPos
		{
			get { var a = AnchorPoint; return new Vector3(a.x + m_Anchored.x, a.y + m_Anchored.y, m_Z); }
			set { var a = AnchorPoint; m_Anchored = new Vector2(value.x - a.x, value.y - a.y); m_Z = value.z; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var ps = ParentSize(m_Parent);
			var sd = m_SizeDelta;
			if (axis == Axis.Horizontal) sd.x = size - ps.x * (m_Max.x - m_Min.x);
			else sd.y = size - ps.y * (m_Max.y - m_Min.y);
			sizeDelta = sd;
		}

		void Changed(Vector2 old)
		{
			if (old.Equals(size)) return;
			foreach (var c in go.comps.ToArray())
			{
				var ui = c as EventSystems.UIBehaviour;
				if (ui != null) ui.DimensionsChanged();
			}
		}
	}

	[Flags]
	public enum DrivenTransformProperties { None = 0, SizeDeltaX = 1, SizeDeltaY = 2 }

	// Marks the properties a layout component drives on rects; Clear releases them.
	public struct DrivenRectTransformTracker
	{
		List<RectTransform> m_Tracked;
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
			if (m_Tracked == null) m_Tracked = new List<RectTransform>();
			m_Tracked.Add(rectTransform);
			rectTransform.driven |= drivenProperties;
		}
		public void Clear()
		{
			if (m_Tracked == null) return;
			foreach (var r in m_Tracked) r.driven = DrivenTransformProperties.None;
			m_Tracked.Clear();
		}
	}

	// Copies a hierarchy as Unity's serializer does: engine components keep all their state, scripts their public
	// serializable fields; references into the copied hierarchy are pointed at the copies.
	static class Cloner
	{
		internal static Dictionary<object, object> Clone(GameObject root)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var sources = new List<Component>();
			Make(root, null, map, sources);
			foreach (var src in sources) CopyFields(src, map[src], map);
			GameObject.Activate((GameObject)map[root]);
			return map;
		}

		static void Make(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			var go = new GameObject((object)parent == null ? src.name + "(Clone)" : src.name, false) { self = src.self };
			map[src] = go;
			foreach (var c in src.comps)
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
				sources.Add(c);
			}
			go.transform.SetParentRaw(parent);
			foreach (var ch in src.transform.children) Make(ch.go, go.transform, map, sources);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || t.Assembly == typeof(Object).Assembly) && Serializable(f.FieldType))
						f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Any value type passes here, while Unity serializes a custom struct only when it is
			// marked [Serializable].
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			// A null field stays null in the copy, while Unity's serializer gives a null field of
			// a [Serializable] class type a new default instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object m;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			var t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList)
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			var copy = Activator.CreateInstance(t, true);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
