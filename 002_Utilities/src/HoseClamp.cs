/*
 * Turns clamp dragging into open and close messages for a hose. OnLinkedMovement records which
 * side of clampDistance the clamp is on and plays a sound at each crossing. OnDragStop sends
 * OnClampOpen or OnClampClose only when that pending side differs from isOpen.
 */
using UnityEngine;

[AddComponentMenu("Objects/HoseClamp")]
public class HoseClamp : MonoBehaviour {

	public float clampDistance = 0.15f;

	public Disassemble hose;
	public AudioClip openSoundClip;
	public AudioClip closeSoundClip;
	
	bool openPending;
	bool closePending;
	bool isOpen;

	public void OnLinkedMovement(float distance) {
		
		if(hose == null)
			return;
		
		// The pending flags make each crossing fire once, e.g. with clampDistance 0.15, readings
		// of 0.2 then 0.3 play the open sound a single time.
		if(!openPending && distance >= clampDistance) {
			openPending = true;
			closePending = false;
			if(openSoundClip) {
				GameObject soundOb = new GameObject("HoseClamp sound");
				AudioSource sound = soundOb.AddComponent<AudioSource>();
				soundOb.transform.position = transform.position;
		  		sound.playOnAwake = false;
				sound.rolloffMode = AudioRolloffMode.Linear;
				sound.spatialBlend = 1f;
				sound.clip = openSoundClip;
				sound.Play();
				// The temporary sound object is destroyed once the clip has had time to play.
				Destroy (soundOb, sound.clip.length);
			}
		}
		if(!closePending && distance < clampDistance) {
			closePending = true;
			openPending = false;
			if(closeSoundClip) {
				GameObject soundOb = new GameObject("HoseClamp sound");
				AudioSource sound = soundOb.AddComponent<AudioSource>();
				soundOb.transform.position = transform.position;
		  		sound.playOnAwake = false;
				sound.rolloffMode = AudioRolloffMode.Linear;
				sound.spatialBlend = 1f;
				sound.clip = closeSoundClip;
				sound.Play();
				Destroy (soundOb, sound.clip.length);
			}
		}
	}
	
	public void OnDragStop() {
		if(openPending && !isOpen) {
			isOpen = true;
			hose.SendMessage("OnClampOpen", null, SendMessageOptions.DontRequireReceiver);
		}

		if(closePending && isOpen) {
			isOpen = false;
			hose.SendMessage("OnClampClose", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
