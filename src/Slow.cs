/*
 * Spawns the slow prefab at a position and plays four frames from a 2x2 texture sheet, repeating
 * every half second.
 */
using UnityEngine;

public class Slow : MonoBehaviour
{
	public static Slow Show(Vector3 pos)
	{
		Slow slow = (Slow) Instantiate(Prefabs.slow);
		slow.transform.position = pos;
		return slow;
	}
	
	// Use this for initialization
	public void Start () {
		renderer.material.mainTextureScale = 0.5f*Vector2.one;
		renderer.material.mainTextureOffset = new Vector2(0.5f, 0);
	}
	
	// Update is called once per frame
	public void Update () {
		float phase = Mathf.Repeat(Time.fixedTime, 0.5f);
		int frame = (int)(phase/0.5f*4);
		// Frames 0 to 3 give offsets (0.5,0), (0,0), (0.5,0.5), (0,0.5).
		renderer.material.mainTextureOffset = 0.5f*new Vector2(1 - frame%2, frame/2);
	}
}
