/*
 * Builds and lays out the scrolling achievement list. Init points every slot's foldout callback at
 * Foldout. Setup, run each time the menu is enabled, fills each slot from its stored progress and
 * localized text, then collapses every slot. Foldout toggles the expanded slot and stacks the
 * active slots from the top, resizing the content to fit them.
 */
using UnityEngine;
using UnityEngine.UI;


public class AchievementsTab : MonoBehaviour
{
	public AchievementsSlot[] slots;
	public RectTransform content;

	public Sprite[] foldoutSprites;

	/// <summary>
	/// Holds the AchievementsSlot.index of the expanded slot rather than its array position, or -1
	/// when none is expanded.
	/// </summary>
	int _selectedSlot = -1;

	public void Init()
	{
		for (int i = 0; i < slots.Length; i++)
			slots[i].foldoutCallbak = Foldout;
	}

	public void Setup()
	{
		_selectedSlot = -1;
		for (int i = 0; i < slots.Length; i++)
		{
			AchievementsSlot slot = slots[i];

			// Progress is stored as a percentage; e.g. 40 becomes 0.4, so the first bar fills 0.4
			// and the second 0.6.
			float progress = 0.01f * APvDZ_Progress.GetAchievementProgress(slot.index);
			var popUp = AchievementDesc.list[slot.index].description[(int)Localization_APvDZ.language].Split('\n');
			if (progress < 1) // Draw progress and how to get achievement
			{
				slot.icons[0].color = Color.gray;
				slot.icons[1].fillAmount = progress;
				slot.icons[2].fillAmount = 1f - progress;
				slot.icons[1].gameObject.SetActive(true);
				slot.icons[2].gameObject.SetActive(true);
				slot.icons[3].gameObject.SetActive(false);
				slot.description[0].text = popUp[1];
				slot.description[1].text = popUp[2];
			}
			else // Draw full description
			{
				slot.icons[0].color = Color.white;
				slot.icons[1].gameObject.SetActive(false);
				slot.icons[2].gameObject.SetActive(false);
				slot.icons[3].gameObject.SetActive(true);
				slot.description[0].text = popUp[3];
				slot.description[1].text = popUp[4];
				bool posted = APvDZ_Progress.WasPostedFacebook((ACHIEVEMENT)slot.index);
				// Each post button is clickable only until that network has been posted to, and
				// its child mark shows that it was posted.
				slot.toDisable[2].GetComponent<ButtonOnlyLeft>().interactable = !posted;
				slot.toDisable[2].transform.GetChild(0).gameObject.SetActive(posted);
				posted = APvDZ_Progress.WasPostedTwitter((ACHIEVEMENT)slot.index);
				slot.toDisable[3].GetComponent<ButtonOnlyLeft>().interactable = !posted;
				slot.toDisable[3].transform.GetChild(0).gameObject.SetActive(posted);
			}

			slot.caption.text = popUp[0];
		}
		// This is only a first size; the Foldout call below replaces it.
		content.sizeDelta = new Vector2(0, 196 * slots.Length + 8);
		// _selectedSlot is already -1, so this call toggles it back to -1 and every slot starts
		// collapsed.
		Foldout(-1);
	}

	public void Foldout(int index)
	{
		const int SLOT_SIZE = 188;
        // Pressing the slot that is already expanded collapses it.
        if (_selectedSlot == index)
            _selectedSlot = -1;
        else
            _selectedSlot = index;
		float pos = 0;
		for (int i = 0; i < slots.Length; i++)
		{
			var slot = slots[i];
			// Inactive slots are skipped and take up no space.
			if (slot.gameObject.activeInHierarchy == false)
				continue;
			slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -pos);
			// For example, with three active slots and the second expanded, the slots are placed
			// at 0, -196 and -500, and the content height is 704.
			float height = _selectedSlot != slot.index ? SLOT_SIZE : (SLOT_SIZE + 108);
			slot.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);
			pos += height;
			pos += 8;
			int c = 0;
			foreach(var go in slot.toDisable)
				go.SetActive(_selectedSlot == slot.index && (c++ < 2 || APvDZ_Progress.GetAchievementProgress(slot.index) >= 100f && APvDZ_Platform.social_link != null));
			slot.foldout.sprite = foldoutSprites[_selectedSlot == slot.index ? 1 : 0];
		}
		content.sizeDelta = new Vector2(0, pos + 8);
	}
}
