/*
 * Swaps which of the first two objects in g is active, once at startup and on each new touch.
 */
using UnityEngine;

public class TestFPS : MonoBehaviour
{
	public GameObject[] g;
	public int cur = 0;
	
	public void Awake()
	{
		Switch();
	}

	public void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Began)
			{
				Switch();
			}
		}	
	}
	
	private void Switch()
	{
		g[cur].SetActive(true);
		cur = 1 - cur;
		g[cur].SetActive(false);
	}
}
