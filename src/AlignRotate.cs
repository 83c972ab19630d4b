/*
 * Forces the object's world rotation to fixed Euler angles every frame, after animation has
 * updated.
 */
using UnityEngine;

public class AlignRotate : MonoBehaviour {
	public Vector3 target = Vector3.up * 90;
	private Transform _transform;
    public void Awake() {
		_transform = transform;
	}
    public void LateUpdate() {
		_transform.eulerAngles = target;
	}
}
