using UnityEngine;

[AddComponentMenu("Objects/Glass")]
public class Glass : MonoBehaviour {

	public GameObject glass;
	
	//so that it only breaks once
	public bool broken = false;
	
	//the magnitude of collision required for the glass to break
	public float hitthreshold = 1.0f;
	
	//break and display
	public void OnExplode(){
		if(broken)
			return;
		// Uses a magnitude far above any normal threshold, so an explosion always breaks the
		// glass.
		DoCollision(1000f);
		//play sound
		CollisionSound soundman = (CollisionSound)GetComponent(typeof(CollisionSound));
		if(soundman){
			//pass collision sound gameobject
			soundman.PerformCollision(gameObject, 1000f);
		}
	}
	
	//check magnitude of collision
	protected void OnCollisionEnter(Collision collision){
		DoCollision(collision.relativeVelocity.magnitude);
	}
	
	//cause breakdown if collision magnitude is greater than threshold
	protected void DoCollision(float hitmag){
		if(broken)
			return;
		if(hitmag > hitthreshold)
			Break(false);
	}
	
	//deactivate the glass
	public void HideGlass() {
		if(glass) {
			// Particle renderers are skipped so shards already emitted stay visible after the
			// glass is hidden.
			foreach(Renderer rend in glass.gameObject.GetComponentsInChildren<Renderer>()) {
				if(rend is ParticleRenderer)
					continue;
				if(rend.gameObject.GetComponent<ParticleSystem>()){
					continue;
				}
				rend.enabled = false;
			}
		}
	}

	//destroy the glass
	public void DestroyGlass() {
		if(glass) {
			// Unparents first so the glass leaves this hierarchy before the deferred Destroy runs.
			glass.transform.parent = null;
			Destroy(glass);
			glass = null;
		}
	}

	//break the glass
	void Break(bool noCollide) {
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		// Set before the emitters start so a collision arriving in the same frame cannot break it
		// twice.
		broken = true;
		Component col;
		foreach(ParticleEmitter emitter in emitters) {
			if(noCollide) {
				col = emitter.GetComponent("WorldParticleCollider");
				if(col)
					Destroy(col);
			}
			// Detached from the glass so the particles keep playing even if the glass is later
			// destroyed.
			emitter.transform.parent = null;
			emitter.emit = true;
		}
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem emitter in particleSystems) {
			if (noCollide)
			{
                var collisionModule = emitter.collision;
                collisionModule.enabled = false;
			}
			emitter.transform.parent = null;
			emitter.Play ();
		}
	}
}
