/*
 * Overrides global physics gravity while this component exists, restoring the saved value when
 * destroyed.
 */
using UnityEngine;

public class Gravity : MonoBehaviour
{
	public Vector3 gravity;
    
    Vector3 oldgravity;
	
	void Start()
	{
        oldgravity = Physics.gravity;

		Physics.gravity = gravity;
    }

    void OnDestroy()
    {
        Physics.gravity = oldgravity;
    }

   
}
