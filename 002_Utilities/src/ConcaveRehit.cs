using UnityEngine;

public class ConcaveRehit : MonoBehaviour {

	public GameObject parentObject;
	
	void Start () {
		// In demo mode the helper is removed before it ever follows its parent.
		if (GameManager.GetInstance().GetDemoMode()) {
			Destroy(this.gameObject);
		}
	}
	
	//leave this in LateUpdate so the game physics rule it out
	void LateUpdate() {
		if (parentObject) {
			// Check for bad objects
			if ( (!float.IsNaN(parentObject.transform.position.x)) && 
				(!float.IsNaN(parentObject.transform.position.y)) && 
				(!float.IsNaN(parentObject.transform.position.z)) ) {
				if (parentObject != this.gameObject) {
					this.transform.position = parentObject.transform.position;
					this.transform.rotation = parentObject.transform.rotation;
				}
			} else {
				return;
			}
		} else {
			Destroy(this.gameObject);
		}
	}
}
