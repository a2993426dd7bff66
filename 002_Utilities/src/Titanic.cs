/*
 * Runs a scripted sinking sequence in FixedUpdate, driven by sinkingStage: 0 idle, 1 tilting, 2
 * sinking, 3 done. A full disassembly reported through OnLinkedDisassemble schedules TitanicStop
 * 15 seconds later, which stops the boat controller, starts the attached sound and enters stage 1.
 * Reaching the break angle plays break sounds, starts break particles and messages the break
 * parts, then moves to stage 2. Dropping below the depth limit plays a collision sound and stops
 * the looping one. Every disassembly state is also forwarded to the stern object.
 */
using UnityEngine;

[AddComponentMenu("Objects/Titanic")]
public class Titanic : MonoBehaviour {
	/// <summary>
	/// FixedUpdate acts only at stages 1 and 2; at stage 3 the object stays where it stopped.
	/// </summary>
	public int sinkingStage;
	public Vector3 rotationSinkRate;
	public Vector3 inverseRotationSinkRate;
	public Vector3 limitBeforeSink;
	public Vector3 translationSinkRate;
	public Vector3 translationSinkLimit;
	public AudioClip[] breakSounds;
	public ParticleSystem[] breakEmitters;
	public GameObject[] breakDisassembles;
	public AudioClip collideSound;
	public GameObject titanicStern;
	public Vector3 limitBeforeFloat;
	public Vector3 translationFloatRate;
	public Vector3 rotationSinkRateStern;

	public Boat titanicController;
	public WaterFog waterFog;

	public void SetWaterFogCamera(WaterFog foggy) {
		waterFog = foggy;
	}

	protected void FixedUpdate() {
		if (sinkingStage>0) {
			switch (sinkingStage) {
				// The tilt test projects the local Euler angles onto the limit's direction and
				// compares the result with the limit's length, so a limit of (0,0,30) means more
				// than 30 degrees about local z. localEulerAngles reports values from 0 to 360.
				// Past limitBeforeFloat the stern rate and the float drift apply; before it, the
				// plain sink rate applies.
				case 1:	if (Vector3.Dot(transform.localEulerAngles, limitBeforeFloat.normalized) > limitBeforeFloat.magnitude) {
							transform.localEulerAngles += rotationSinkRateStern*Time.deltaTime;
							transform.position += translationFloatRate*Time.deltaTime;
						}
						else {
							transform.localEulerAngles += rotationSinkRate*Time.deltaTime;
						}
						// The break effects fire once, because sinkingStage advances in the same
						// step.
						if (Vector3.Dot(transform.localEulerAngles, limitBeforeSink.normalized) > limitBeforeSink.magnitude) {
							foreach (AudioClip clip in breakSounds) {
								GameObject breakSoundObj = new GameObject("Break sound");
								AudioSource breakSoundSrc = breakSoundObj.AddComponent<AudioSource>();
								breakSoundObj.transform.position = transform.position;
								breakSoundSrc.playOnAwake = false;
								breakSoundSrc.clip = clip;
								breakSoundSrc.rolloffMode = AudioRolloffMode.Linear;
								breakSoundSrc.spatialBlend = 1;
								breakSoundSrc.Play();
								// Each one-shot sound object is destroyed after its clip length.
								Destroy(breakSoundObj, breakSoundSrc.clip.length);
							}
							foreach (ParticleSystem particleSys in breakEmitters) {
								particleSys.gameObject.SetActive(true);
								particleSys.Play();
							}
							foreach (GameObject disassembled in breakDisassembles) {
								disassembled.SendMessage("OnDisassemble", null, SendMessageOptions.DontRequireReceiver);
								disassembled.SendMessage("OnDisassemble", null, SendMessageOptions.DontRequireReceiver);
							}
							sinkingStage++;
						}
						break;

				// Only the y of translationSinkLimit is used, as a world height.
				case 2:	transform.position += translationSinkRate*Time.deltaTime;
						transform.localEulerAngles += inverseRotationSinkRate*Time.deltaTime;
						if (transform.position.y < translationSinkLimit.y) {
							if (collideSound) {
								GameObject collideSoundObj = new GameObject("Collide sound");
								AudioSource collideSoundSrc = collideSoundObj.AddComponent<AudioSource>();
								collideSoundObj.transform.position = transform.position;
								collideSoundSrc.playOnAwake = false;
								collideSoundSrc.clip = collideSound;
								collideSoundSrc.rolloffMode = AudioRolloffMode.Linear;
								collideSoundSrc.spatialBlend = 1;
								collideSoundSrc.Play();
								Destroy(collideSoundObj, collideSoundSrc.clip.length);
							}
							// Stops the loop that TitanicStop started.
							if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
								GetComponent<AudioSource>().Stop();
							}
							sinkingStage++;
						}
						break;
			}
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		// Sinking starts 15 seconds after the first full disassembly; a repeat within that window
		// finds the call already pending and schedules no other.
		if (sinkingStage==0&&distate==DisassembleState.Disassembled&&!IsInvoking("TitanicStop")) {
			Invoke("TitanicStop", 15);
			if (waterFog) {
				waterFog.ClearSubColliders();
			}
		}
		// The stern receives every state, including reassembly, whatever the stage.
		if (titanicStern) {
			titanicStern.SendMessage("OnLinkedDisassemble", distate, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Reached only through the Invoke above; titanicController must be assigned.
	/// </summary>
	void TitanicStop() {
		titanicController.Stop();
		sinkingStage = 1;
		if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Play();
		}
	}
}
