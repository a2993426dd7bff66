/*
 * Shows on and off by recolouring materials: it sets the main colour and _EmissionColor with the
 * _EMISSION keyword enabled. When recursive it does this on every child renderer, and otherwise on
 * one slot of this object's renderer. Touches act only when the state differs, and disassembly
 * forces the LED off and clears canOn.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDColor")]
public class LEDColor : MonoBehaviour 
{
	public bool on;
	public int materialIndex;
	public bool canOn = true;
	public bool recursive = true;
		
	public Color onEmissive = Color.black;
	public Color onMain = Color.white;
	public Color offEmissive = Color.black;
	public Color offMain = Color.white;
   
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
		// Off has no canOn check, so the disassembly handler can still force the off colours.
		if( canOn && !on )
		{
			AssignMaterial( onMain, onEmissive );
			on = true;
		}
	}
	
	void Off()
	{
		AssignMaterial( offMain, offEmissive );
		
		on = false;
	}
	
	void AssignMaterial( Color mainColor, Color emissiveColor )
	{
		if ( recursive )
		{
			Renderer[] rendArray = GetComponentsInChildren<Renderer>();
			foreach ( Renderer rend in rendArray )
			{
				// On this path only each renderer's first material changes, whatever materialIndex
				// is.
				rend.material.color = mainColor;
				rend.material.EnableKeyword("_EMISSION");
				rend.material.SetColor("_EmissionColor", emissiveColor);
			}
		}
		else
		{
			// materialIndex must lie within this renderer's materials array.
			GetComponent<Renderer>().materials[materialIndex].color = mainColor;
			GetComponent<Renderer>().materials[materialIndex].EnableKeyword("_EMISSION");
			GetComponent<Renderer>().materials[materialIndex].SetColor("_EmissionColor", emissiveColor);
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
