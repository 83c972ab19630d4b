using UnityEngine;

public class CanvasScalerAM : MonoBehaviour
{
	// The canvas is laid out for a screen 1280 pixels high.
	public static float scaleFactor
	{
		get { return Screen.height / 1280f; }
	}
}
