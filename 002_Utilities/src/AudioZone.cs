/*
 * Puts a low-pass filter on cameraObj while the camera is inside this zone's collider bounds,
 * copying the cutoff from a filter on the zone itself. The filter is removed when the camera
 * leaves or the zone is destroyed.
 */
using UnityEngine;

public class AudioZone : MonoBehaviour {

	public GameObject cameraObj;
	bool containsCamera;
	Disassemble dis;
	bool isDisassembled;

	// Use this for initialization
	void Start () {
		dis = GetComponentInParent<Disassemble> ();
	}

	void OnDestroy(){
		if (containsCamera)
			RemoveFilters ();
	}

	void RemoveFilters(){
		if (GetComponent<AudioLowPassFilter> () && cameraObj) {
			AudioLowPassFilter lpf = cameraObj.GetComponent<AudioLowPassFilter>();
			if (lpf) {
				Destroy (lpf);
			}
		}
	}

	void LateUpdate () {
		if (dis && dis.GetDisassembleState () != DisassembleState.Assembled) {
			// This latches: once the parent part leaves Assembled, the zone stops counting the
			// camera as inside, even after reassembly.
			isDisassembled = true;
		}

		bool hadCamera = containsCamera;
		containsCamera = !isDisassembled && GetComponent<Collider> ().bounds.Contains (cameraObj.transform.position);
		if (containsCamera) {
			if (GetComponent<AudioLowPassFilter> ()) {
				AudioLowPassFilter lpf = cameraObj.GetComponent<AudioLowPassFilter>();
				if (!lpf) {
					lpf = cameraObj.AddComponent<AudioLowPassFilter>();
				}
				// Copied every frame, so changes to the zone's cutoff reach the camera filter
				// while it is inside.
				lpf.cutoffFrequency = GetComponent<AudioLowPassFilter> ().cutoffFrequency;
			}
		} else if (hadCamera) {
			RemoveFilters ();
		}
	}
}
