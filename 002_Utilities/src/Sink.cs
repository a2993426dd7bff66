using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A basin that holds water, such as a sink or a toilet cistern. Its tap fills it while on
/// (OnTapOnOff) and its drain empties it while open (OnLinkedMovement). Every Tap whose sink is this
/// one is told OnSinkEmpty when the basin becomes empty or starts holding water.
/// </summary>
[AddComponentMenu("Objects/Sink")]
public class Sink : MonoBehaviour {
	public float volume;
	public float maxVolume;

	// Seconds an open tap takes to fill the empty basin.
	private const float fillTime = 10f;
	// Seconds an open drain takes to empty the full basin.
	private const float drainTime = 3f;
	// Drain positions above this count as open, as they do for Tap's stopper.
	private const float drainOpenThreshold = 0.01f;

	private bool tapOn;
	private bool drainOpen;
	private bool isEmpty = true;
	private List<Tap> taps = new List<Tap>();

	protected void Start() {
		foreach(Tap tap in FindObjectsOfType<Tap>()) {
			if(tap.sink == this) {
				taps.Add(tap);
			}
		}
		// Taps start out taking the sink for empty, so only water already in it is reported.
		isEmpty = volume <= 0f;
		if(!isEmpty) {
			TellTaps();
		}
	}

	public void OnTapOnOff(bool isOn) {
		tapOn = isOn;
	}

	/// <summary>
	/// The drain's position: 1 is open and 0 is closed.
	/// </summary>
	public void OnLinkedMovement(float distance) {
		drainOpen = distance > drainOpenThreshold;
	}

	protected void FixedUpdate() {
		// Rates are shares of maxVolume, so a basin of any size fills and drains in the same time.
		if(tapOn) {
			volume += maxVolume * Time.fixedDeltaTime / fillTime;
		}
		if(drainOpen) {
			volume -= maxVolume * Time.fixedDeltaTime / drainTime;
		}
		volume = Mathf.Clamp(volume, 0f, maxVolume);

		// Only changes are reported.
		bool nowEmpty = volume <= 0f;
		if(nowEmpty != isEmpty) {
			isEmpty = nowEmpty;
			TellTaps();
		}
	}

	void TellTaps() {
		foreach(Tap tap in taps) {
			if(tap) {
				// By message, so a tap on an inactive object is skipped.
				tap.gameObject.SendMessage("OnSinkEmpty", isEmpty, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
