/*
 * Models a toilet's flush and refill. Turning the handle past 40 degrees flushes if the cistern is
 * over 80% full, otherwise it plays an empty flush sound, and the handle must drop below 20
 * degrees before it can act again. FixedUpdate passes the cistern volume to the float arm and the
 * tap, so the inlet closes as the cistern fills. It also shows overflow particles and the drain
 * sound while the tap runs into a full cistern, and shortens the inlet particles as volume rises.
 * Breakage events remove the bowl water or move the flush effect to the cistern. A flush with the
 * toilet paper inside the bowl trigger unlocks an achievement.
 */
using UnityEngine;

[AddComponentMenu("Objects/Toilet")]
public class Toilet : MonoBehaviour {
	public GameObject toiletBowlWater;
	public GameObject toiletBowlFlush;
	public GameObject cisternFlush;
	public GameObject toiletBowlRipple;
	public AudioClip flushSound;
	public AudioClip emptyFlushSound;
	public Sink cistern;
	public Tap tap;
	public GameObject floatArm;
	public GameObject floatBall;
	public GameObject overflowValve; //overflow valve
	public GameObject inletValve;
	public AudioClip drainSoundClip;

	private bool toiletAchievement;

	public Collider toiletBowlTrigger; //if this trigger contains certain game objects when toilet is flushed, player will get achievement
	public GameObject toiletPaper;

	private AudioSource drainAudioSrc;

	private bool isFlushing;
	private float handleAngle;
	private bool isHookDisassembled;

	// Use this for initialization
	void Start () {
		if (drainSoundClip) {
			GameObject drainSoundObj = new GameObject("Drain sound");
			drainAudioSrc = drainSoundObj.AddComponent<AudioSource>();
			drainSoundObj.transform.position = transform.position;
			drainAudioSrc.playOnAwake = false;
			drainAudioSrc.loop = true;
			drainAudioSrc.clip = drainSoundClip;
			drainAudioSrc.rolloffMode = AudioRolloffMode.Linear;
			drainAudioSrc.spatialBlend = 1;
		}
	}

	public void OnHandleTurn(float angle) {
		handleAngle = angle;
		// Once the hook is disassembled, the handle has no effect.
		if (isHookDisassembled) {
			return;
		}
		if (!isFlushing&&angle>40) {
			// With maxVolume 10, volume must exceed 8.
			if (cistern.volume>0.8f*cistern.maxVolume) {
				StartFlushing();
			}
			else {
				if (emptyFlushSound) {
					// An empty flush also sets isFlushing, so its sound plays once per pull.
					isFlushing = true;
					GameObject flushSoundObj = new GameObject("Flush sound");
					AudioSource flushSoundSrc = flushSoundObj.AddComponent<AudioSource>();
					flushSoundObj.transform.position = transform.position;
					flushSoundSrc.playOnAwake = false;
					flushSoundSrc.clip = emptyFlushSound;
					flushSoundSrc.rolloffMode = AudioRolloffMode.Linear;
					flushSoundSrc.spatialBlend = 1;
					flushSoundSrc.Play();
					Destroy(flushSoundObj, emptyFlushSound.length);
				}
			}
		}
		// Between 20 and 40 degrees nothing changes, so one pull cannot retrigger.
		if (isFlushing&&angle<20) {
			isFlushing = false;
		}
	}

	void FixedUpdate() {
		if (!cistern) {
			return;
		}
		float volume = cistern.volume;
		// The float drives the arm and tap only while the ball is assembled; otherwise the tap
		// keeps its last rotation.
		if (floatBall.GetComponent<Disassemble>().GetDisassembleState()==DisassembleState.Assembled) {
			floatArm.SendMessage("OnLinkedMovement", volume, SendMessageOptions.DontRequireReceiver);
			// The tap gets the missing volume as its angle. With maxVolume 10 and volume 7 it gets
			// 3, which is on if 3 exceeds the tap's onAngle, so the inlet closes as the cistern
			// nears full.
			tap.SendMessage("OnLinkedRotation", cistern.maxVolume-volume, SendMessageOptions.DontRequireReceiver);
		}
		ParticleSystem[] particleSystems;
		if (tap.IsOn()&&cistern.volume>=cistern.maxVolume) {
			particleSystems = overflowValve.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSys in particleSystems) {
				particleSys.Play();
			}
			if (drainAudioSrc&&!drainAudioSrc.isPlaying) {
				drainAudioSrc.Play();
			}
		}
		else {
			particleSystems = overflowValve.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSys in particleSystems) {
				particleSys.Stop();
			}
			if (drainAudioSrc&&drainAudioSrc.isPlaying) {
				drainAudioSrc.Pause();
			}
		}
		particleSystems = inletValve.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSys in particleSystems) {
			// Lifetime runs from 0.6 s when empty to 0.3 s when full; half full gives 0.45.
			particleSys.startLifetime = 0.6f-0.3f*volume/cistern.maxVolume;
		}
	}

	public void OnToiletBowlBreak() {
		if (toiletBowlWater) {
			Destroy(toiletBowlWater);
		}
	}

	public void OnToiletRimBreak() {
		if (toiletBowlWater) {
			Destroy(toiletBowlWater);
		}
		// Later flushes play the cistern's particles instead of the bowl's.
		toiletBowlFlush = cisternFlush;
	}

	public void OnCisternDisassemble()
	{
		toiletBowlFlush = cisternFlush;
	}

	public void OnSiphonDisassemble() {
		if (!cistern.gameObject.GetComponent<Breakable>().IsBroken()) {
			StartFlushing();
		}
	}

	public void OnHookDisassemble() {
		isHookDisassembled = true;
	}

	void StartFlushing() {
		isFlushing = true;
		// The cistern gets movement 1 now; StopFlushing sends 0 after the flush sound's length.
		cistern.OnLinkedMovement(1);
		if (flushSound) {
			GameObject flushSoundObj = new GameObject("Flush sound");
			AudioSource flushSoundSrc = flushSoundObj.AddComponent<AudioSource>();
			flushSoundObj.transform.position = transform.position;
			flushSoundSrc.playOnAwake = false;
			flushSoundSrc.clip = flushSound;
			flushSoundSrc.rolloffMode = AudioRolloffMode.Linear;
			flushSoundSrc.spatialBlend = 1;
			flushSoundSrc.Play();
			Destroy(flushSoundObj, flushSound.length);
			Invoke("StopFlushing", flushSound.length);
		}
		ParticleSystem particles = toiletBowlFlush.GetComponent<ParticleSystem>();
		particles.Play();
		if (toiletBowlWater) {
			Animator aMtr = toiletBowlWater.GetComponent<Animator>();
			aMtr.SetTrigger("Flush");
			particles = toiletBowlRipple.GetComponent<ParticleSystem>();
			particles.Play();
		}

		if (!toiletAchievement) {
			// Checks only the paper's position against the trigger's world bounding box.
			if (toiletBowlTrigger.bounds.Contains(toiletPaper.transform.position)) {
				AchievementManager.Instance.UnlockAchievement("TOILET");
				toiletAchievement = true;
			}
		}
	}

	void StopFlushing() {
		cistern.OnLinkedMovement(0);
	}
}
