using UnityEngine;

public class Shadow : MonoBehaviour {
	
	// Update is called once per frame
	protected void Update () {
		// Held at a fixed height above the parent, facing straight down and turned to match the
		// parent's forward.
		transform.position = transform.parent.position + Vector3.up * 8.246965f;
		transform.rotation = Quaternion.LookRotation(-Vector3.up, transform.parent.forward);
	}
}
