// Stands in for the Unity engine's UI system (UnityEngine.UI, UnityEngine.EventSystems) and the two namespaces the
// code imports without using (UnityEngine.Events, UnityEngine.Serialization).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
		internal void DimensionsChanged() { if (IsActive()) OnRectTransformDimensionsChange(); }
	}

	public class PointerEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button { get; set; }
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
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
		Color m_Color = Color.white;
		Material m_Material;
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		// The graphic's own material, made on first use; copies of the object share it, as in Unity.
		public virtual Material material { get { return (object)m_Material != null ? m_Material : (m_Material = new Material { name = "Default UI Material" }); } }
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return IsActive(); }
		// Default: one quad over the rect in the graphic's colour.
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			var r = rectTransform.rect;
			foreach (var p in new[] { new Vector2(r.x, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x + r.width, r.y) })
				vbo.Add(new UIVertex { position = p, color = m_Color });
		}
		internal List<UIVertex> Vertices() { var l = new List<UIVertex>(); OnFillVBO(l); return l; }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float m_Fill = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_Fill; } set { m_Fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		Rect m_UV = new Rect(0, 0, 1, 1);
		public Texture texture { get; set; }
		public Rect uvRect { get { return m_UV; } set { m_UV = value; } }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool isPointerInside { get; protected set; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
	}

	public class Toggle : Selectable { }

	public class Button : Selectable { }

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		Vector2 m_Position;
		public Vector2 normalizedPosition { get { return m_Position; } set { m_Position = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); } }
		public float verticalNormalizedPosition { get { return m_Position.y; } set { normalizedPosition = new Vector2(m_Position.x, value); } }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}
	public interface ILayoutSelfController : ILayoutController { }

	// Marked rects are laid out after LateUpdate: every layout controller on the rect gets SetLayoutHorizontal,
	// then every one gets SetLayoutVertical.
	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (!Host.layoutQueue.Contains(rect)) Host.layoutQueue.Add(rect);
		}
		internal static void Rebuild(RectTransform rect)
		{
			if (rect == null) return;
			var controllers = rect.GetComponentsInChildren<ILayoutController>(false);
			foreach (var c in controllers) if (((Component)c).gameObject == rect.gameObject) c.SetLayoutHorizontal();
			foreach (var c in controllers) if (((Component)c).gameObject == rect.gameObject) c.SetLayoutVertical();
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
