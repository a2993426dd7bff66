/*
 * Subtracts bomb power from hitPoints. At zero it clamps and forwards OnExplode to this object,
 * where a repeat call here stops at the zero check.
 */
using UnityEngine;


[AddComponentMenu("Objects/HitPoints")]
public class HitPoints : MonoBehaviour {
		
	public float hitPoints = 1.0f;

	public void OnExplode (Bomb bomb)
	{	
		//skip if dead
		if(hitPoints == 0)
			return;
	
		//affect hitpoints
		hitPoints -= bomb.power;
		
		if(hitPoints <= 0){
			hitPoints = 0;
			SendMessage("OnExplode", bomb, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}
