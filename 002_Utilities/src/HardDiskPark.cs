using UnityEngine;

[AddComponentMenu("Objects/Hard Disk Park")]
public class HardDiskPark : MonoBehaviour {

	public Vector3 linkedRotationDirection;
	
	bool init = false;
	Disassemble dis;
	float prevangle;
	float deltaangle;
	
	protected void Start () {
		dis = (Disassemble)GetComponent(typeof(Disassemble));
	}
	
	// parking mechanism for hard disk
	public void OnLinkedRotation (float angle) {
		// return if already disassembled
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
	
		// Below 25 degrees the part snaps back to rest and the tracked angle is not updated.
		if (angle < 25) {
			// rotate back
			transform.localEulerAngles = Vector3.zero;
			return;
		}
		if (!init) {
			prevangle = angle;
			init = true;
		} else {
			if (prevangle != angle) {
				deltaangle += (angle - prevangle);
				
				// rotate around local coords using supplied angle
				if (linkedRotationDirection != Vector3.zero) {
					// Rotates by the amount past 25 degrees, for example 40 gives a z angle of
					// -15.
					transform.localEulerAngles = new Vector3(0f, 0f, 25-angle);
				}
				deltaangle = 0;
				prevangle = angle;
			}
		}
	}
}
