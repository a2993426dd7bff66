/*
 * Starting at once and repeating every TimeDelayToReactivate seconds, switches each active object
 * under this one, itself included, off and on again so each is re-enabled.
 */
using UnityEngine;

public class ExplosionDemoReactivator : MonoBehaviour
{

    public float TimeDelayToReactivate = 3f;

	// Use this for initialization
	void Start () {
        InvokeRepeating("Reactivate", 0f, TimeDelayToReactivate);
	}
	
	private void Reactivate()
    {
        Transform[] children = GetComponentsInChildren<Transform>();

        foreach(Transform child in children)
        {
            child.gameObject.SetActive(false);
            child.gameObject.SetActive(true);
        }
    }
}
