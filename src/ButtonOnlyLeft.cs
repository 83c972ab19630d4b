using UnityEngine.EventSystems;
using UnityEngine.UI;

// A button whose hover transitions react only to the left mouse button, as ToggleOnlyLeft does for toggles.
public class ButtonOnlyLeft : Button
{
	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
			base.OnPointerEnter(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
			base.OnPointerExit(eventData);
	}
}
