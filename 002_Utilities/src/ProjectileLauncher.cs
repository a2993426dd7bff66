/*
 * Fires copies of projectilePrefab. Each OnBomb clones the prefab at the prefab's own world pose
 * and scale, then sends OnConcaveInit, OnSetProjectileLauncher and OnLaunch to the copy. It then
 * notifies launchListeners, removes the dummy round and plays the sound and blast effects. A burst
 * is made by OnBomb rescheduling itself with repeatDelay; touch release or magazine removal
 * cancels it. With the magazine out, shots and ejections count down chamberedRound, and reaching
 * zero blocks firing until a round is chambered with the magazine loaded.
 */
using UnityEngine;

[AddComponentMenu("Objects/ProjectilLauncher")]
public class ProjectileLauncher : MonoBehaviour {
	public GameObject projectilePrefab;
	public GameObject projectileDummy;
	/// <summary>
	/// Entries may be null; every broadcast skips null entries.
	/// </summary>
	public GameObject[] launchListeners = new GameObject[0];
	public bool canOn = true;
	public ParticleSystem[] launchBlast;
	public AudioClip launchSound;
	public int repeatCount;
	public float repeatDelay;
	/// <summary>
	/// Shots scheduled so far in the current burst; 0 means the next OnBomb begins a new burst.
	/// </summary>
	int repeat;
	GameObject projectile;
	bool magazineRemoved;
	int oriRepeatCount;
	/// <summary>
	/// Counts down on each shot and ejection and never goes below 0.
	/// </summary>
	int chamberedRound = 1;

	void Start() {
		// Saved so that reloading restores the burst length after magazine removal has set it to
		// zero.
		oriRepeatCount = repeatCount;
	}

	void Update() {
	}

	public void SetCanOn(bool canOn) {
		this.canOn = canOn;
	}

	public void OnLinkedTouch(bool isOn) {
		if (isOn) {
			// fire
			OnBomb();
		} else {
			// cease fire
			CancelInvoke();
			// Cancels the pending OnBomb and resets the burst, so the next press starts fresh.
			repeat = 0;
		}
	}

	public void OnMagazineUnloaded() {
		OnMagazineRemoved(DisassembleState.InProgress);
	}

	public void OnMagazineLoaded() {
		OnMagazineRemoved(DisassembleState.Assembled);
	}

	public void OnMagazineRemoved(DisassembleState magState) {
		// Any state other than Assembled, including the InProgress sent on unload, counts as
		// removed.
		if (magState == DisassembleState.Assembled) {
			repeatCount = oriRepeatCount;
			magazineRemoved = false;
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchMagReload", SendMessageOptions.DontRequireReceiver);
			}
		} else {
			CancelInvoke ();
			repeat = 0;
			// no more automatic load
			repeatCount = 0;
			magazineRemoved = true;
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchMagRemoved", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnChamberedRound() {
		// Chambering has no effect with the magazine out; with it in, it restores one round and
		// allows firing again.
		if (!magazineRemoved) {
			chamberedRound = 1;
			canOn = true;
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchChambered", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnChamberedRoundEjected() {
		// Ejection only counts with the magazine out; ejecting the last round disables firing.
		if (magazineRemoved) {
			chamberedRound = chamberedRound == 0 ? 0 : chamberedRound-1;
			if (chamberedRound == 0) {
				canOn = false;
				foreach (GameObject listener in launchListeners) {
					if (listener)
						listener.SendMessage ("OnLaunchEmpty", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public void OnBomb() {
		if (!canOn)
			return;
		// SetActive(true) makes the copy live even when the template object itself is inactive.
		projectile = Instantiate(projectilePrefab, projectilePrefab.transform.position, projectilePrefab.transform.rotation);
		projectile.transform.localScale = projectilePrefab.transform.lossyScale;
		projectile.SetActive(true);
		projectile.SendMessage("OnConcaveInit", SendMessageOptions.DontRequireReceiver);
		// The launcher is set before OnLaunch, so the projectile ignores collisions with it from
		// its very first contact.
		projectile.SendMessage("OnSetProjectileLauncher", gameObject, SendMessageOptions.DontRequireReceiver);
		projectile.SendMessage("OnLaunch", SendMessageOptions.DontRequireReceiver);
		foreach (GameObject listener in launchListeners) {
			if (listener)
				listener.SendMessage ("OnLaunch", SendMessageOptions.DontRequireReceiver);
		}
		// remove dummy projectile
		if (projectileDummy) {
			// If the dummy has this component, the object it resolves to is destroyed instead of
			// the dummy itself.
			MessageFilterWeakReference weakref = projectileDummy.GetComponent<MessageFilterWeakReference>();
			if (weakref)
				Destroy(weakref.Resolve());
			else
				Destroy (projectileDummy);
		}
		if (launchSound) {
			AudioSource snd = GetComponent<AudioSource>();
			snd.PlayOneShot(launchSound);
		}
		foreach (ParticleSystem pe in launchBlast) {
			if (pe && !pe.isPlaying)
				pe.Play();
		}
		if (repeat == 0) {
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchBegin", SendMessageOptions.DontRequireReceiver);
			}
		}
		// With repeatCount 2, calls 1 and 2 reschedule, and call 3 finds repeat at 2 and
		// completes, so a burst is repeatCount + 1 shots.
		if (repeat >= repeatCount) {
			repeat = 0;
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchComplete", SendMessageOptions.DontRequireReceiver);
			}
			// A single-shot launcher leaves the blast effects to finish on their own.
			if (repeatCount != 0) {
				foreach (ParticleSystem pe in launchBlast) {
					pe.Stop();
				}
			}
		} else {
			repeat++;
			Invoke ("OnBomb", repeatDelay);
		}

		chamberedRound = chamberedRound == 0 ? 0 : chamberedRound-1;
		// The count drops on every shot, but reaching zero disables firing only while the magazine
		// is out.
		if (magazineRemoved && chamberedRound == 0) {
			canOn = false;
			foreach (GameObject listener in launchListeners) {
				if (listener)
					listener.SendMessage ("OnLaunchEmpty", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if (distate != DisassembleState.Assembled) {
			canOn = false;
		} else {
			canOn = true;
		}
	}
}
