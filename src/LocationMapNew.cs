using UnityEngine;

public class LocationMapNew : MonoBehaviour
{
	// Moves the map sideways to the given x.
	public void Scroll(float x)
	{
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}
}
