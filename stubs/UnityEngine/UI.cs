// Stands in for the Unity engine's UI system (UnityEngine.UI, UnityEngine.EventSystems) and the two namespaces the
// code imports without using (UnityEngine.Events, UnityEngine.Serialization).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		public bool IsActive() { return gameObject.activeInHierarchy; }
		internal void DimensionsChanged() { if (IsActive()) OnRectTransformDimensionsChange(); }
	}

	public class PointerEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button { get; set; }
	}
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color color;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		Material m_Material;
		public Color color { get; set; } = Color.white;
		// The graphic's own material, made on first use; copies of the object share it, as in Unity.
		public Material material { get { return (object)m_Material != null ? m_Material : (m_Material = new Material()); } }
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return IsActive(); }
		// Default: one quad over the rect (pivot in the centre) in the graphic's colour.
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			var s = ((RectTransform)transform).size * 0.5f;
			foreach (var p in new[] { new Vector3(-s.x, -s.y, 0), new Vector3(-s.x, s.y, 0), new Vector3(s.x, s.y, 0), new Vector3(s.x, -s.y, 0) })
				vbo.Add(new UIVertex { position = p, color = color });
		}
		internal List<UIVertex> Vertices() { var l = new List<UIVertex>(); OnFillVBO(l); return l; }
	}

	public class Image : Graphic
	{
		float m_Fill = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_Fill; } set { m_Fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; }
	}

	public class Text : Graphic
	{
		string m_Text = "";
		// A new text marks its rect for the layout pass, as it does in Unity.
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				var rect = GetComponent<RectTransform>();
				if (rect != null) LayoutRebuilder.MarkLayoutForRebuild(rect);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public bool isPointerInside { get; protected set; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
	}

	public class Toggle : Selectable { }

	public class Button : Selectable { }

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public Vector2 normalizedPosition { get; set; }
		public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition = new Vector2(normalizedPosition.x, value); } }
	}

	public interface ILayoutSelfController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	// Marked rects are laid out after LateUpdate: every layout controller on the rect gets SetLayoutHorizontal,
	// then every one gets SetLayoutVertical.
	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (!Host.layoutQueue.Contains(rect)) Host.layoutQueue.Add(rect);
		}
		internal static void Rebuild(RectTransform rect)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy) return;
			var controllers = rect.gameObject.comps.OfType<ILayoutSelfController>().ToArray();
			foreach (var c in controllers) c.SetLayoutHorizontal();
			foreach (var c in controllers) c.SetLayoutVertical();
		}
	}

	public static class LayoutUtility
	{
		// A Text measures its characters (10 per line character wide, 20 per line high); other rects add up the
		// sizes of their active children along the axis.
		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			var text = rect.GetComponent<Text>();
			if (text != null)
			{
				var lines = text.text.Split('\n');
				int longest = 0;
				foreach (var l in lines) longest = Math.Max(longest, l.Length);
				return axis == 0 ? longest * 10 : lines.Length * 20;
			}
			float sum = 0;
			foreach (Transform child in rect.children)
			{
				var r = child as RectTransform;
				if ((object)r != null && child.gameObject.activeSelf) sum += axis == 0 ? r.size.x : r.size.y;
			}
			return sum;
		}
	}
}
