using UnityEngine;

public class Flags : MonoBehaviour
{
	public GameObject[] flags; // one per level button

	// Plants a flag on every level up to the given button; -1 shows none.
	public void ShowFlag(int buttonIndex)
	{
		for (int i = 0; i < flags.Length; i++)
			flags[i].SetActive(i <= buttonIndex);
	}
}
