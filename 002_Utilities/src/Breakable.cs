using UnityEngine;

/// <summary>
/// A part that breaks once when an explosion reaches it. Breaking works as it does for Glass: the
/// shard particles in its children are detached and started. The object then gets OnBreak with the
/// bomb's power, which a MessageFilter on it can forward, for example to Toilet.OnToiletBowlBreak.
/// </summary>
[AddComponentMenu("Objects/Breakable")]
public class Breakable : MonoBehaviour {

	//so that it only breaks once
	private bool broken;

	public void OnExplode(Bomb bomb) {
		if(broken)
			return;
		// Set first so that an explosion reaching it again through another path does nothing.
		broken = true;
		foreach(ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) {
			// Detached so the shards keep flying when the part itself is moved or destroyed.
			emitter.transform.parent = null;
			emitter.emit = true;
		}
		foreach(ParticleSystem particles in GetComponentsInChildren<ParticleSystem>()) {
			particles.transform.parent = null;
			particles.Play();
		}
		SendMessage("OnBreak", bomb.power, SendMessageOptions.DontRequireReceiver);
	}

	public bool IsBroken() {
		return broken;
	}
}
