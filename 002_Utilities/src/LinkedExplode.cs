/*
 * Forwards an explosion to each non-null listener, activating it before sending OnExplode with the
 * bomb.
 */
using UnityEngine;

public class LinkedExplode : MonoBehaviour 
{
	public GameObject[] listeners = new GameObject[] {};
		
	public void OnExplode( Bomb bomb )
	{
		foreach ( GameObject go in listeners )
		{
				if ( go )
			{
				go.SetActive( true );
				go.SendMessage( "OnExplode", bomb, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}
