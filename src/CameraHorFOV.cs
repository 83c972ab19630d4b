using UnityEngine;

public class CameraHorFOV : MonoBehaviour
{
	// Set until the map has played its opening "hole" on the first level.
	public static bool needAnim = true;
}
