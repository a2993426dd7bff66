/*
 * Switches every child Light and LensFlare on or off from touch messages, with negateLogic
 * inverting the request. A disassembly message forces the LED on or off, depending on
 * negateDisassembly, and then clears canOn so later touches are ignored.
 */
using UnityEngine;

[AddComponentMenu("Objects/LED")]
public class LED : MonoBehaviour 
{
	public bool on;
	public bool negateLogic;
	public bool negateDisassembly;
	public bool adjustScale;
	public bool canOn = true;
	
	public void OnLinkedTouch( bool onState )
	{
		if (negateLogic)
			onState = !onState;

		// Acts only on a real change, so repeated equal messages do nothing.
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
			Light[] lights = GetComponentsInChildren<Light>();
			foreach( Light light in lights )
			{
				light.enabled = true;
				
				// Range is multiplied by lossyScale.x when lit and divided back only when switched
				// off from lit, so toggling returns to the same range.
				if( adjustScale )
					light.range *= transform.lossyScale.x;
			}
                  		
			LensFlare[] flares = GetComponentsInChildren<LensFlare>();
			foreach( LensFlare flare in flares )
			{
				flare.enabled = true;
			}
			
			
			on = true;
		}
	}
	
	void Off()
	{
		Light[] lights = GetComponentsInChildren<Light>();
		foreach( Light light in lights )
		{
			light.enabled = false;
			
			if( adjustScale && on )
				light.range /= transform.lossyScale.x;
		}
			
		LensFlare[] flares = GetComponentsInChildren<LensFlare>();
		foreach( LensFlare flare in flares )
		{
			flare.enabled = false;
		}
		
		on = false;
	}
	
	public void OnLinkedDisassemble( DisassembleState distate )
	{
		if( distate != DisassembleState.Assembled )
		{
			if (negateDisassembly)
				On();
			else
				Off();
			canOn = false;
		}	
	}
}
