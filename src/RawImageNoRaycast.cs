using UnityEngine;
using UnityEngine.UI;

// Helper GUI script to make raw image does not receive raycasting and input events.
// Unity don't have it out of box.
public class RawImageNoRaycast : RawImage
{
	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		// Always false, so clicks pass through to whatever lies behind.
		return false;
	}
}
