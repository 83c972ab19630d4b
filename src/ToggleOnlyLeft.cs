using UnityEngine.EventSystems;
using UnityEngine.UI;

// Helper GUI script to make toggle react to pointer enter and exit
// only from the left mouse button.
// Unity don't have it out of box.
public class ToggleOnlyLeft : Toggle
{
	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Right and middle buttons skip the hover transitions. Only enter and exit are filtered
		// here.
		if (eventData.button == PointerEventData.InputButton.Left)
			base.OnPointerEnter(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
			base.OnPointerExit(eventData);
	}
}
