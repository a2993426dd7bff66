/*
 * Broadcasts var1 to every non-null listener as an OnLinkedAnimate message each frame; SetVar1
 * also pushes a new value at once.
 */
using UnityEngine;

public class LinkedAnimator : MonoBehaviour {

	public float var1;
	
	public GameObject[] listeners = new GameObject[] {};

	public void SetVar1( float v1 )
	{
		var1 = v1;
		
		Update();
	}
	
	void Update()
	{
		foreach ( GameObject go in listeners )
		{
			if ( go != null )
		    	go.SendMessage( "OnLinkedAnimate", var1, SendMessageOptions.DontRequireReceiver );
		}
	}
}
