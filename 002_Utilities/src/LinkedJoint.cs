/*
 * Counts clamp openings and closings; when the count falls to zero it destroys the joints and,
 * after a physics step, calls Disassemble.OnDisassemble twice. Once disconnected, every handler
 * ignores further notifications.
 */
using UnityEngine;
using System.Collections;

public class LinkedJoint : MonoBehaviour {

	public Joint[] joints;
	
	/// <summary>
	/// With the default of 2, two openings disconnect: 2 to 1 to 0.
	/// </summary>
	public int count = 2;

	/// <summary>
	/// Stays true once set, because every handler returns early while it is set.
	/// </summary>
	bool isDisconnected;

	public void OnClampOpen()
	{
		if ( isDisconnected )
			return;
			
		if ( count > 0 )
		{	
			print("clamp open");
			
			count--;

			if ( count == 0 )
			{
				isDisconnected = true;
				
				foreach ( Joint jnt in joints )
				{
					Destroy( jnt );
				}
				
				joints = new Joint[] {};

				StartCoroutine( DoDisassemble() );
			}
		}
	}
	
	public void OnClampClose()
	{
		if ( isDisconnected )
			return;
			
		if ( count >= 0 )
		{
			print("clamp close");
			
			count++;
			
			if ( count > 0 )
				isDisconnected = false;
		}
	}

	public void OnLinkedDisassemble( DisassembleState distate )
	{
		if ( isDisconnected )
			return;
			
		// A non-final disassembly stage counts as one clamp opening; Disassembled itself changes
		// nothing.
		if ( distate != DisassembleState.Disassembled )
		{
			if ( count > 0 )
			{	
				print("clamp open");
				
				count--;
	
				if ( count == 0 )
				{
					isDisconnected = true;
					
					foreach ( Joint jnt in joints )
					{
						Destroy( jnt );
					}
					
					joints = new Joint[] {};
	
					StartCoroutine( DoDisassemble() );
				}
			}
		}
	}

	IEnumerator DoDisassemble()
	{
		yield return new WaitForFixedUpdate();
		
		Disassemble dis = GetComponent<Disassemble>();	
			
		if ( dis )
		{
			dis.OnDisassemble();
			dis.OnDisassemble();
			
			
		}		
		yield return 0;	
	}
}
