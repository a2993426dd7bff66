using UnityEngine;

/// <summary>
/// Plays the clip of the AudioSource on this object when the object is hit, louder for harder hits.
/// Hits arrive from the physics engine (OnCollisionEnter, only while this component is enabled, so
/// that Tank can silence its body while it drives) or from other scripts through PerformCollision.
/// </summary>
[AddComponentMenu("Objects/CollisionSound")]
public class CollisionSound : MonoBehaviour {

	// Hits slower than this make no sound.
	private const float minMagnitude = 0.5f;
	// Hits this hard or harder play at full volume; a hit of 2 plays at 0.2.
	private const float fullVolumeMagnitude = 10f;

	protected void OnCollisionEnter(Collision collision) {
		// Collision messages reach disabled components too, so the check is made here.
		if(!enabled)
			return;
		PerformCollision(collision.gameObject, collision.relativeVelocity.magnitude);
	}

	/// <summary>
	/// hitObject is the object that caused the hit; the sound itself plays from this object.
	/// </summary>
	public void PerformCollision(GameObject hitObject, float magnitude) {
		if(magnitude < minMagnitude)
			return;
		AudioSource source = GetComponent<AudioSource>();
		if(!source || !source.clip)
			return;
		// PlayOneShot lets quick hits overlap instead of restarting one another.
		source.PlayOneShot(source.clip, Mathf.Clamp(magnitude / fullVolumeMagnitude, 0f, 1f));
	}
}
