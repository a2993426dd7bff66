using UnityEngine;

[AddComponentMenu("Objects/Hard Disk Platter,Head")]
public class HardDiskPlatterHead : MonoBehaviour {
	Disassemble dis;

	protected void Start () {
		dis = (Disassemble)GetComponent(typeof(Disassemble));
	}

	// disable disassemble if rotated to some threshold
	public void OnLinkedRotation (float angle) {
	
		// return if already disassembled
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
	
		// Below 25 degrees the part cannot be removed; 25 or more enables removal.
		if (angle < 25) {
			dis.canDisassemble = false;
			return;
		}
		dis.canDisassemble = true;
	}
}
