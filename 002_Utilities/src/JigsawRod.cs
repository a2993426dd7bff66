/*
 * The first time a reported distance exceeds threshold, makes every attachedObjects entry a child
 * of this rod; done blocks repeats.
 */
using UnityEngine;

[AddComponentMenu("Objects/Jigsaw Rod")]
public class JigsawRod : MonoBehaviour 
{
	public GameObject[] attachedObjects;
	
	public float threshold;
	
	bool done;
	
	public void OnLinkedMovement( float distance )
	{
		if (distance > threshold && !done)
		{
			foreach( GameObject go in attachedObjects )
				go.transform.parent = transform;
			
			done = true;
		}
	}	
}
