using UnityEngine;

public class LensFlareMover : MonoBehaviour {

    public GameObject moveCamera;
    private Vector3 lensFlareDirection;
	// Use this for initialization
	void Start () {
        if (moveCamera)
        {
            // Offset taken once at start, so the flare follows camera position but not camera
            // rotation.
            lensFlareDirection = transform.position - moveCamera.transform.position;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (moveCamera)
        {
            transform.position = moveCamera.transform.position + lensFlareDirection;
        }
    }
}
