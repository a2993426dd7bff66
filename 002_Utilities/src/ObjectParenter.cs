/*
 * Uses a trigger volume to adopt loose parts as children, release them again, and tell each
 * listener through OnParented and OnUnparented messages. Only parts with no parent of their own
 * are adopted. Everything is released when the host tilts to horizontal or past it.
 */
using UnityEngine;
using System.Linq;

public class ObjectParenter : MonoBehaviour
{
	public GameObject[] listeners;

	// Use this for initialization
	void Start ()
	{

	}

	void OnTriggerEnter (Collider other)
	{
		if (other.transform.parent != transform) {
			// On entry, the Disassemble component must sit on the collider's own object.
			if (other.gameObject.GetComponent<Disassemble>()){
				print("microwave: " + other.gameObject);
			if (other.transform.parent == null) {
				other.transform.SetParent(transform, true);
				foreach (GameObject listener in listeners){
					if (listener) listener.SendMessage("OnParented", other.gameObject, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	void OnTriggerStay (Collider other){
		if (other.transform.parent != transform) {
			// During a stay, only pieces under a non-kinematic Rigidbody are adopted. The
			// Disassemble is looked up on a SteamVRTool holder when the collider belongs to one.
			var rigidbody = other.gameObject.GetComponentInParent<Rigidbody>();
			if (rigidbody && !rigidbody.isKinematic){
				SteamVRTool steamVRTool = other.gameObject.GetComponentInParent<SteamVRTool>();
				Disassemble disassemble;
				if (steamVRTool){
					disassemble= steamVRTool.gameObject.GetComponent<Disassemble>();
				}
				else
				{
					disassemble= other.gameObject.GetComponentInParent<Disassemble>();
				}
				// Only a part that is disassembled, not being dragged, and unparented is adopted,
				// so a held part passes through the volume.
				if (disassemble&& disassemble.GetDisassembled()&&!disassemble.IsDragging() && disassemble.gameObject.transform.parent == null) {
					disassemble.transform.SetParent(transform, true);
					foreach (GameObject listener in listeners){
						if (listener) listener.SendMessage("OnParented", disassemble.gameObject, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}


	void OnTriggerExit (Collider other) {
		// The part may carry its collider on a child, as OnTriggerStay finds it.
		Disassemble disassemble = other.gameObject.GetComponentInParent<Disassemble>();
		Transform part = disassemble ? disassemble.transform : other.transform;
		if (part.parent == transform) {
			part.SetParent(null);
			foreach (GameObject listener in listeners){
				if (listener) listener.SendMessage("OnUnparented", part.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Update ()
	{
		// When this host's up axis points sideways or downward (dot with world up at zero or
		// below), all children are released and listeners told.
		var dotUp = Vector3.Dot(transform.up, Vector3.up);
		var keepChildren = dotUp > 0;
		if (!keepChildren) {
			// The children are copied to an array first because reparenting changes the child list
			// during the loop.
			foreach (Transform child in transform.Cast<Transform>().ToArray()) {
				child.parent = null;
				foreach (GameObject listener in listeners){
					if (listener) listener.SendMessage("OnUnparented", child.gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
