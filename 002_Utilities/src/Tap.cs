/*
 * Drives a tap's water particles and looping sounds from linked events. Handle rotation turns the
 * flow on or off, stopper movement opens the drain, the sink reports whether it still holds water,
 * and a disassembled prerequisite hose shuts the tap off permanently. Each handler only updates
 * isOn, stopperOn or sinkHasWater and then restarts the TurnOnOffWater coroutine, which rebuilds
 * every effect from those flags. Start creates the audio sources before any coroutine can use
 * them.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Tap")]
public class Tap : MonoBehaviour {
	/// <summary>
	/// Ordered chain. Index 0 is the spout, whose particles follow isOn, and indices 1 onward are
	/// drain segments, one of which becomes drainPipe.
	/// </summary>
	public Disassemble[] pipeTargets;
	/// <summary>
	/// Angle magnitude beyond which the handle counts as on; with 5, an angle of -6 turns it on and
	/// 4 turns it off.
	/// </summary>
	public float onAngle = 5f;
	public AudioClip tapSoundClip;
	public AudioClip drainSoundClip;
	public Disassemble[] prereqHose;
	public Sink sink;

	private AudioSource tapAudioSrc;
	private AudioSource drainAudioSrc;

	private bool isOn;
	/// <summary>
	/// Cleared once any prerequisite hose is disassembled; nothing here sets it back to true.
	/// </summary>
	private bool canOn = true;
	/// <summary>
	/// True while the stopper is seated; water drains only when this is false.
	/// </summary>
	private bool stopperOn = true;
	private bool sinkHasWater;

	private Disassemble drainPipe;

	// Use this for initialization
	protected void Start () {
		// Each sound lives on its own new GameObject, positioned at the tap once and not parented
		// to it.
		if (tapSoundClip) {
			GameObject tapSoundObj = new GameObject("Tap sound");
			tapAudioSrc = tapSoundObj.AddComponent<AudioSource>();
			tapSoundObj.transform.position = transform.position;
			tapAudioSrc.playOnAwake = false;
			tapAudioSrc.loop = true;
			tapAudioSrc.clip = tapSoundClip;
			tapAudioSrc.rolloffMode = AudioRolloffMode.Linear;
			tapAudioSrc.spatialBlend = 1;
		}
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

	/// <summary>
	/// One disassembled hose is enough to force the tap off and lock it. The coroutine runs either
	/// way, so effects refresh after any linked disassembly.
	/// </summary>
	public void OnLinkedDisassemble() {
		foreach (Disassemble dis in prereqHose) {
			if (dis.GetDisassembled()) {
				isOn = false;
				canOn = false;
				if (sink) {
					sink.OnTapOnOff(isOn);
				}
				break;
			}
		}
		StartCoroutine(TurnOnOffWater());
	}

	/// <summary>
	/// Only a real change of state restarts the coroutine and notifies the sink, so repeated angles
	/// on the same side do nothing.
	/// </summary>
	public void OnLinkedRotation(float angle) {
		if (!canOn) {
			return;
		}
		if (Mathf.Abs(angle) > onAngle) {
			if (!isOn) {
				isOn = true;
				StartCoroutine(TurnOnOffWater());
				if (sink) {
					sink.OnTapOnOff(isOn);
				}
			}
		}
		else {
			if (isOn) {
				isOn = false;
				StartCoroutine(TurnOnOffWater());
				if (sink) {
					sink.OnTapOnOff(isOn);
				}
			}
		}
	}

	public void OnLinkedMovement(float distance) {
		// Movement over 0.01 counts as the stopper being lifted; as with rotation, only
		// transitions act.
		if (distance > 0.01) {
			if (stopperOn) {
				stopperOn = false;
				StartCoroutine(TurnOnOffWater());
			}
		}
		else {
			if (!stopperOn) {
				stopperOn = true;
				StartCoroutine(TurnOnOffWater());
			}
		}
	}

	public void OnSinkEmpty(bool isEmpty) {
		sinkHasWater = !isEmpty;
		StartCoroutine(TurnOnOffWater());
	}

	public bool IsOn() {
		return isOn;
	}

	/// <summary>
	/// Stops every pipe's particles first, then re-enables only what the current flags require, so
	/// each run reflects the latest state.
	/// </summary>
	IEnumerator TurnOnOffWater() {
		bool waterDraining = false;
		foreach (Disassemble pipe in pipeTargets) {
			ParticleEmitter[] emitters = pipe.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.emit = false;
			}
			ParticleSystem[] particleSystems = pipe.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSys in particleSystems) {
				particleSys.Stop();
			}
		}
		if (!stopperOn) {
			// Walks the drain segments from index 1. drainPipe ends on the last segment, or
			// earlier on the one whose next segment is disassembled, so water spills where the
			// chain breaks. With four pipes and pipe 3 disassembled, the loop stops at i=2.
			for (int i=1;i<pipeTargets.Length;i++) {
				drainPipe = pipeTargets[i];
				if (i<pipeTargets.Length-1&&pipeTargets[i+1].GetDisassembled()) {
					break;
				}
			}
			// Water drains while the tap runs or while the sink still holds water.
			waterDraining = isOn||sinkHasWater;
			ParticleEmitter[] emitters = drainPipe.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.emit = waterDraining;
			}
			ParticleSystem[] particleSystems = drainPipe.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSys in particleSystems) {
				if (waterDraining) {
					particleSys.Play();
				}
				else {
					particleSys.Stop();
				}
			}
		}
		if (pipeTargets.Length>0) {
			ParticleEmitter[] emitters = pipeTargets[0].GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.emit = isOn;
			}
			ParticleSystem[] particleSystems = pipeTargets[0].GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSys in particleSystems) {
				if (isOn) {
					particleSys.Play();
				}
				else {
					particleSys.Stop();
				}
			}
		}
		// Each sound switches after a 0.25 second wait, and Pause keeps the clip position. The tap
		// sound reads isOn after the wait. The drain sound uses waterDraining as computed before
		// it.
		if (tapAudioSrc) {
			yield return new WaitForSeconds(0.25f);
			if (isOn) {
				tapAudioSrc.Play();
			}
			else {
				tapAudioSrc.Pause();
			}
		}
		if (drainAudioSrc) {
			yield return new WaitForSeconds(0.25f);
			if (waterDraining) {
				drainAudioSrc.Play();
			}
			else {
				drainAudioSrc.Pause();
			}
		}
	}
}
