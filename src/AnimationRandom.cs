/*
 * Desynchronizes animations on spawn: each legacy animation state, and the Animator if present,
 * gets a random speed and a start point at a random fraction of its clip. The fraction is
 * phaseOffset plus a random offset, wrapped into 0 to 1.
 */
using UnityEngine;

public class AnimationRandom : MonoBehaviour {
	[Range(-0.5f, 0.5f)]
	public float phaseOffset;
	public float minSpeed = 0.5f;
	public float maxSpeed = 2.0f;
	[Range(-0.5f, 0f)]
	public float minPhaseOffset = -0.5f;
	[Range(0f, 0.5f)]
	public float maxPhaseOffset = 0.5f;
	
	public void Awake() {
		if(animation != null)
			foreach(AnimationState state in animation) {
				state.speed = Random.Range(minSpeed, maxSpeed);
				// Example: phaseOffset 0.3 plus a random -0.5 gives -0.2, which wraps to 0.8, so a
				// 2 s clip starts at 1.6 s.
				state.time = Mathf.Repeat(phaseOffset + Random.Range(minPhaseOffset, maxPhaseOffset), 1) * state.length;
			}
		var anim = GetComponent<Animator>();
		if(anim != null) {
			anim.speed = Random.Range(minSpeed, maxSpeed);
			anim.Update(0);
			anim.Update(Mathf.Repeat(phaseOffset + Random.Range(minPhaseOffset, maxPhaseOffset), 1f) * anim.GetCurrentAnimationClipState(0)[0].clip.length);
		}
	}
}
