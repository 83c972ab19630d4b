using UnityEngine;

public class ZeroZed : MonoBehaviour
{
	// Update is called once per frame
	public void Update () {
		transform.position -= Vector3.forward * transform.position.z;
	}
}
