using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Crash dummy whose body parts float in water and break apart when crashed.
/// </summary>
[AddComponentMenu("Objects/MannequinCrashTest")]
public class MannequinCrashTest : MonoBehaviour
{

	List<Buoyancy> myBuoyancyChildren = new List<Buoyancy>();
	
	void Awake()
	{
		// Cached once. GetComponentsInChildren includes this object's own Buoyancy, and parts
		// added later are not in the list.
		myBuoyancyChildren.AddRange(this.GetComponentsInChildren<Buoyancy>());
	}
	
	public bool IsGrabbed()
	{
		return false;
	}
	
	public void OnTriggerStay(Collider other) 
	{
		// Matches the water only by this exact object name.
		if (other.gameObject.name == "MannequinWater")
		{
			// Make sure we don't try to do buoyancy when the sub is on dry land.
			bool isInSub = false;
			WaterFog waterFog = Camera.main.GetComponent<WaterFog>();
			if (waterFog)
			{
				// Without sub colliders on WaterFog, the dummy is treated as outside the sub.
				if (waterFog.subColliders.Length > 0)
					isInSub = waterFog.GetInSub();
			}
			
			// Fix problem with mannequin.
			// Solution: Enable/disable buoyancy scripts on the body parts of the mannequin. And 
			// also the Buoyancy.cs script updates to be “if (!GetComponent<Rigidbody>().isKinematic) return;” 
			// instead of isGrabbed.
			Buoyancy myBuoyancy = gameObject.GetComponent<Buoyancy>();
			if (myBuoyancy)
			{
				// This object's own Buoyancy serves as the flag. Parts are rewritten only when it
				// disagrees with the wanted state, not on every stay.
				if (myBuoyancy.enabled == isInSub)
				{
					foreach (Buoyancy buoyantPart in myBuoyancyChildren)
					{
						buoyantPart.enabled = !isInSub;
					}
				}
			}	
		}
	} 
	
	public void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.name == "MannequinWater")
		{	
			// Make sure we don't try to do buoyancy when we are in the sub.
			bool isInSub = false;
			WaterFog waterFog = Camera.main.GetComponent<WaterFog>();
			if (waterFog)
			{
				if (waterFog.subColliders.Length > 0)
					isInSub = waterFog.GetInSub();
			}
			
			// Fix problem with mannequin.
			// Solution: Enable/disable buoyancy scripts on the body parts of the mannequin. And 
			// also the Buoyancy.cs script updates to be “if (!GetComponent<Rigidbody>().isKinematic) return;” 
			// instead of isGrabbed.
			Buoyancy myBuoyancy = gameObject.GetComponent<Buoyancy>();
			if (myBuoyancy)
			{
				foreach (Buoyancy buoyantPart in myBuoyancyChildren)
				{
					buoyantPart.enabled = !isInSub;
					// Every part then floats against the water trigger just entered.
					buoyantPart.waterColliders = new GameObject[] { other.gameObject };
				}
			}		
		}
	}
	
	public void OnLinkedCrash()
	{
		// Searches the whole parent hierarchy, so transform.parent must exist. Only parts named
		// with the "Mannequin" prefix break.
		foreach (Disassemble d in transform.parent.gameObject.GetComponentsInChildren<Disassemble>())
		{
			if (d.gameObject.name.StartsWith("Mannequin"))
			{
				d.OnDisassemble();
				d.OnDisassemble();
			}
		}
	}
	
}
