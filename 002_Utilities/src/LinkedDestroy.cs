/*
 * Destroys its object, after destroyDelay, when a disassembly notification matches linkedState.
 */
using UnityEngine;

public class LinkedDestroy : MonoBehaviour {

	public float destroyDelay;
	
	public DisassembleState linkedState = DisassembleState.InProgress;
	
	public void OnLinkedDisassemble( DisassembleState distate )
	{
		// An InProgress setting also accepts Disassembled; any other setting needs an exact match.
		if ( linkedState == DisassembleState.InProgress && ( distate == linkedState || distate == DisassembleState.Disassembled ) )
		{
			Destroy( gameObject, destroyDelay );
		}
		else if ( distate == linkedState )
		{
			Destroy( gameObject, destroyDelay );
		}
	}
}
