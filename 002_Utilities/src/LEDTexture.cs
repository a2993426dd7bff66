/*
 * Shows on and off by setting the main texture and its offset. When recursive it does this on each
 * child renderer's first material, and otherwise on slot materialIndex of this renderer.
 * OnLinkedToggle flips the state, touches act only when the state differs, and disassembly forces
 * the LED off and clears canOn.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDTexture")]
public class LEDTexture : MonoBehaviour 
{
	public bool on;
	
	public int materialIndex;
	public bool canOn = true;
	public bool recursive = true;
	public bool highlightOnSelect = true;
		
	public Texture2D onTexture;
	public Vector2 onTextureOffset = Vector2.zero;
	public Texture2D offTexture;
	public Vector2 offTextureOffset = Vector2.zero;
   
	public void OnLinkedToggle()
	{
		OnLinkedTouch( !on );
	}
	
	public void OnLinkedTouch( bool onState )
	{
		if( canOn && on != onState )
		{
			if( onState ) 
			{
				On();
			}
			else 
			{
				Off();
			}
		}
	}
	
	void On()
	{	
		if( canOn && !on )
		{
			AssignMaterial( onTexture, onTextureOffset );
			on = true;
		}
	}
	
	void Off()
	{
		AssignMaterial( offTexture, offTextureOffset );
		
		on = false;
	}
	
	void AssignMaterial( Texture2D tex, Vector2 texOffset )
	{
		if (recursive)
		{
			Renderer[] rendArray = GetComponentsInChildren<Renderer>();
			foreach( Renderer rend in rendArray )
			{
				// Renderer.material changes only the first material of each child, so
				// materialIndex plays no part on this path.
				rend.material.mainTexture = tex;
				rend.material.mainTextureOffset = texOffset;
			}
		}
		else
		{
			// Each element of Renderer.materials is the renderer's own material instance, so
			// editing its properties takes effect without assigning the array back.
			GetComponent<Renderer>().materials[materialIndex].mainTexture = tex;
			GetComponent<Renderer>().materials[materialIndex].mainTextureOffset = texOffset;
		}
		
		// When highlightOnSelect is false, TouchAnim.OnDeselected is called after each texture
		// change.
		if ( !highlightOnSelect )
		{
			TouchAnim ta = GetComponent<TouchAnim>();
			if (ta)
				ta.OnDeselected();
		}
	}
	
	public void OnLinkedDisassemble( DisassembleState distate )
	{
		if( distate != DisassembleState.Assembled )
		{
			Off();
			canOn = false;
		}	
	}
}
