using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

// Helper GUI script to make content resizer fit on specified size rect 
// 'targetRectTransform'. It's used for adaptive auto-resizing level complete and game over panels
// for all aspect ratio. Unity don't have it out of box.
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode()]
public class ContentSizeFitterWithTarget : UIBehaviour, ILayoutSelfController
{
	/// <summary>
	/// The rect that receives this object's preferred size. When it is null no fitting happens.
	/// </summary>
	public RectTransform targetRectTransform;

	[NonSerialized]
	private RectTransform m_Rect;
	private RectTransform rectTransform
	{
		get
		{
			if (m_Rect == null)
				m_Rect = GetComponent<RectTransform>();
			return m_Rect;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		SetDirty();
	}

	protected override void OnDisable()
	{
		m_Tracker.Clear();
		// Requests a rebuild after the tracker is cleared, so the parent layout is recomputed
		// without this fitter driving sizes.
		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		base.OnDisable();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		SetDirty();
	}

	private void HandleSelfFittingAlongAxis(int axis)
	{
		if (targetRectTransform == null)
			return;

		// Marks this rect's size on the axis as driven, which locks it in the Inspector. The
		// tracker is released in OnDisable and at the start of each horizontal pass.
		m_Tracker.Add(this, rectTransform, axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY);
		// The preferred size is measured on this rect but applied to targetRectTransform, so the
		// target grows or shrinks to fit this content.
		targetRectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(rectTransform, axis));
	}

	private DrivenRectTransformTracker m_Tracker;
	public virtual void SetLayoutHorizontal()
	{
		// Clearing happens only here because layout runs horizontal before vertical. Clearing in
		// the vertical pass would drop the X entry.
		m_Tracker.Clear();
		HandleSelfFittingAlongAxis(0);
	}

	public virtual void SetLayoutVertical()
	{
		HandleSelfFittingAlongAxis(1);
	}

	protected void SetDirty()
	{
		if (!IsActive())
			return;

		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
	}
}
