/*
 * Drives a linked Motor from two speed inputs: speed 1 sets speed 400 and switches the motor on or
 * off, and speed 2 sets 800 with its own clip, falling back to speed 1 on release.
 */
using UnityEngine;

[AddComponentMenu("Objects/HairDryer")]
public class HairDryer : MonoBehaviour {

	public Motor motor;
	public AudioClip speed1Clip;
	public AudioClip speed2Clip;
	
	void Start () {
	
	}

	// turns on or off
	public void OnSpeed1(bool isOn){
		
		motor.speed = 400;
		if(isOn && !motor.on){
			motor.OnLinkedTouch(true);
		}
		if(!isOn && motor.on){
			motor.OnLinkedTouch(false);
		}

	}

	// change speed
	public void OnSpeed2(bool isOn){
		if (isOn) {
			print("speed 2");
			motor.speed = 800;
			motor.ChangePlayingClip(speed2Clip);
		}else {
			motor.ChangePlayingClip(speed1Clip);
			OnSpeed1(true);
		}
	}
}
