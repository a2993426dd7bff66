/*
 * Drives disassembly automatically once activate is set, as a chain of coroutines. DoDisassemble
 * picks the first eligible part, starts a drag on it and launches DragObject. DragObject moves the
 * drag point each physics step until the part is disassembled, hits its limit, or has no
 * constraints. It then stops the drag and starts DoDisassemble again. running is never cleared
 * here, so Update starts the chain only once.
 */
using UnityEngine;
using System.Collections;

public class AutoDisassembler : MonoBehaviour {

	public bool activate;
	public bool running;
	public GameObject currentObj;
	public Vector3 dragPos;
	public Vector3 dragDirection;
	public float speed = 1.0f;
	public GameObject dragTrackerObj;

	// Use this for initialization
	void Start () {
		dragTrackerObj = GameObject.CreatePrimitive (PrimitiveType.Sphere);
		dragTrackerObj.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
		dragTrackerObj.GetComponent<Collider> ().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!running && activate) {
			running = true;
			StartCoroutine (DoDisassemble ());
		}
	}

	public IEnumerator DoDisassemble(){
		Disassemble[] dises = FindObjectsOfType<Disassemble> ();
		bool foundPart = false;
		// Every part gets out-of-bounds destruction turned off and an OnTouch message, not just
		// the one about to be dragged.
		foreach (Disassemble dis in dises) {
			dis.outOfBoundsDestroy = false;
			dis.gameObject.SendMessage ("OnTouch", SendMessageOptions.DontRequireReceiver);
		}
		foreach (Disassemble dis in dises) {
			if(dis && dis.CanDisassemble() && !dis.autoDisassemble && !dis.GetHitLimit()){
				currentObj = dis.gameObject;
				foundPart = true;
				dis.gameObject.SendMessage("OnSelected",SendMessageOptions.DontRequireReceiver);
				// The grab point is jittered within 0.01 units of the part's pivot.
				dragPos = dis.transform.position + 0.01f * Random.insideUnitSphere;
				dragTrackerObj.transform.position = dragPos;
				if(!dis.StartDrag(dragPos)){
					Debug.LogError(dis.gameObject.name + " cannot drag");
					continue;
				}
				dragDirection = Vector3.up;
				StartCoroutine(DragObject(dis));
				break;
			}
		}
		// With no eligible part, no DragObject starts, so the chain ends here.
		if (!foundPart) {
			Debug.LogError("Cannot find any more parts");
		}
		yield return 0;
	}

	IEnumerator DragObject(Disassemble dis){
		while (dis && dis.GetDisassembleState() != DisassembleState.Disassembled ) {
			if(dis.HasConstraints()){
				if(dis.constrainDirection != Vector3.zero){
					// constrainDirection is local to the part, so it is turned into world space
					// before use.
					dragDirection = dis.transform.TransformDirection (dis.constrainDirection);
				}
				if(dis.rotationDirection != Vector3.zero){
					Vector3 r = dragPos - dis.transform.position;
					// The cross product of the world rotation axis with the lever arm gives the
					// tangent of the turn; for example axis (0,1,0) and lever arm (1,0,0) give
					// (0,0,-1). When both are set, this overrides constrainDirection.
					dragDirection = Vector3.Cross (dis.transform.TransformDirection (dis.rotationDirection), r).normalized;
					Debug.DrawLine(dragPos,dragPos + dragDirection,Color.green);
				}
				if(dis.GetHitLimit ()){
					break;
				}
			}
			dragTrackerObj.transform.position = dragPos;
			dis.DoDrag(dragPos);
			// speed is in units per second; at speed 1 and a 0.02 s step the point moves 0.02.
			dragPos = dragPos + speed
				* Time.deltaTime * dragDirection;
			yield return new WaitForFixedUpdate ();
			// A part without constraints gets a single DoDrag before the loop ends.
			if(!dis.HasConstraints()){
				break;
			}
		}
		if (dis) {
			dis.StopDrag ();
			dis.gameObject.SendMessage ("OnDeselected", SendMessageOptions.DontRequireReceiver);
		}
		StartCoroutine (DoDisassemble ());
	}
}
