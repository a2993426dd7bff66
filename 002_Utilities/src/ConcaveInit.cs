/*
 * Moves everything under the child named _Concave into one shared static root object and destroys
 * that child, or only destroys it in demo mode; runs on Start and again on each OnConcaveInit
 * call.
 */
using UnityEngine;

public class ConcaveInit : MonoBehaviour {

	private static GameObject concaveRoot;

	// Use this for initialization
	void Start () {
		InitConcave();
	}

	public void OnConcaveInit() {
		InitConcave();
	}

	private void InitConcave() {
		Transform concaveObject = this.transform.Find("_Concave");
		
		if (concaveObject) {
			if (GameManager.GetInstance().GetDemoMode()) {
				// Just destroy concave
				Destroy(concaveObject.gameObject);
				return;
			}
			
			// Parent children to a shared Concave root
			if (!concaveRoot) {
				concaveRoot = new GameObject("_Concave");
			}
			
			// The array includes _Concave itself and inactive objects, and each is reparented
			// straight to the root, so any nesting is flattened.
			Transform[] concaveChildren = concaveObject.gameObject.GetComponentsInChildren<Transform>(true);
			
			foreach(Transform child in concaveChildren) {
				child.parent = concaveRoot.transform;
				child.gameObject.SetActive(true);
			}
			Destroy(concaveObject.gameObject);
		}
	}
}
