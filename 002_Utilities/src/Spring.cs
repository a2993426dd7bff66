/*
 * Resets this object's local scale to one when a linked disassembly reports the Disassembled
 * state.
 */
using UnityEngine;

[AddComponentMenu("Objects/Spring")]
public class Spring : MonoBehaviour
{
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		// Any other state leaves the scale as it is.
		if (distate == DisassembleState.Disassembled)
		{
			transform.localScale = Vector3.one;
		}
	}
}
