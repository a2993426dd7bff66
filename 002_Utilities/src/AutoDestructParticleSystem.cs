using UnityEngine;

public class AutoDestructParticleSystem : MonoBehaviour
{
	public AutoDestructParticleSystem ()
	{

	}

	// LateUpdate is called after all Update functions have been called
	void LateUpdate ()
	{
		var particleSystem = GetComponent<ParticleSystem>();
		// Time above zero skips the frame before playback starts, when IsAlive could already be
		// false.
		if (particleSystem && particleSystem.time > 0 && !particleSystem.IsAlive()) {
			Destroy(gameObject);
		}
	}
}
