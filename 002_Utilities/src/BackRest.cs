/*
 * When a linked part reports it is disassembled, frees this backrest: it drops the forced
 * rotation, lets exceeding a constraint disassemble it, and unfreezes every position and rotation
 * axis of its PrepRigidbody.
 */
using UnityEngine;

[AddComponentMenu("Objects/BackRest")]
public class BackRest : MonoBehaviour
{
	public BackRest ()
	{

	}

	public void OnLinkedDisassemble (DisassembleState distate)
	{
		print("backrest recv");
		// Any other state is ignored, so nothing is frozen again.
		if (distate == DisassembleState.Disassembled)
		{
			var disassemble = GetComponent<Disassemble>();
			if (disassemble)
			{
				disassemble.rotationMandatory = false;
				disassemble.rotationDirection = Vector3.zero;
				disassemble.rotationAngle = 0;
				disassemble.disassembleOnExceedConstraint = true;
			}
			var prepRigidbody = GetComponent<PrepRigidbody>();
			if (prepRigidbody)
			{
				prepRigidbody.freezePosition[0] = false;
				prepRigidbody.freezePosition[1] = false;
				prepRigidbody.freezePosition[2] = false;
				prepRigidbody.freezeRotation[0] = false;
				prepRigidbody.freezeRotation[1] = false;
				prepRigidbody.freezeRotation[2] = false;
			}
		}
	}
}
