/*
 * Shows on and off by swapping onMaterial or offMaterial into slot materialIndex. When recursive
 * it does this on each child renderer, and otherwise on this object's renderer alone.
 * OnLinkedToggle flips the state through OnLinkedTouch, and disassembly forces the LED off and
 * clears canOn.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDMaterial")]
public class LEDMaterial : MonoBehaviour 
{
	public bool on;
	
	public int materialIndex;
	public bool canOn = true;
	public bool recursive = true;
	public bool highlightOnSelect = true;
		
	public Material onMaterial;
	public Material offMaterial;
   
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
			AssignMaterial( onMaterial );
			on = true;
		}
	}
	
	void Off()
	{
		AssignMaterial( offMaterial );
		
		on = false;
	}
	
	void AssignMaterial( Material mat )
	{
		if (recursive)
		{
			// In recursive mode, every child renderer must have at least materialIndex + 1 slots.
			Renderer[] rendArray = GetComponentsInChildren<Renderer>();
			foreach( Renderer rend in rendArray )
			{
				RefreshTouchAnim( rend.gameObject, materialIndex, mat);
			}
		}
		else
		{
			RefreshTouchAnim( gameObject, materialIndex, mat );
		}
		
		// When highlightOnSelect is false, TouchAnim.OnDeselected is called after each swap.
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
	
	private void RefreshTouchAnim(GameObject go, int materialIndex, Material mat)
	{		
		// Renderer.materials returns a copied array, so the slot is set in the copy and the whole
		// array is assigned back to take effect.
		Material[] s_mats = go.GetComponent<Renderer>().materials;
		s_mats[ materialIndex ] = mat;
		go.GetComponent<Renderer>().materials = s_mats;
	}
}
