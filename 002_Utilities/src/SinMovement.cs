/*
 * Swings the object back and forth along world Z around its start position with a sine wave.
 */
using UnityEngine;

public class SinMovement : MonoBehaviour {

	Vector3 startPosition;
	public float speed = 10.0f;
	public float magnitude = 5.0f;

	void Start () {
		startPosition = transform.position;
	}
	
	void FixedUpdate () {
		// The swing reaches magnitude units each way, with a period of 2π/speed seconds.
		transform.position = Vector3.forward 
			* Mathf.Sin (Time.time * speed) 
			* magnitude + startPosition;
	}
}
