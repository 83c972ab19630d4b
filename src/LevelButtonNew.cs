using UnityEngine;

public class LevelButtonNew : MonoBehaviour
{
	public GameObject locked;
	public GameObject[] stars;
	// Handles of the path's Bezier curve.
	public Transform inTangent;
	public Transform outTangent;

	// -1 locked, 0 open without stars, 1..3 stars.
	public void SetStarCount(int count)
	{
		locked.SetActive(count < 0);
		for (int i = 0; i < stars.Length; i++)
			stars[i].SetActive(i < count);
	}
}
