/*
 * When the linked object reports Disassembled, this unlocks its own Disassemble component and
 * triggers it.
 */
using UnityEngine;

[AddComponentMenu("Objects/Safe Door Handle")]
public class SafeDoorHandle : MonoBehaviour {
	public void OnLinkedDisassemble(DisassembleState distate) {
		if (distate == DisassembleState.Disassembled) {
			Disassemble dis = GetComponent<Disassemble>();
			if (dis) {
				dis.canDisassemble = true;
				dis.OnDisassemble();
				dis.OnDisassemble();
			}
		}
	}
}
