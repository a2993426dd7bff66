/*
 * Keeps one static registry of every object carrying this component. A linked touch that turns on
 * sends OnRemoteDetonator to each registered object that still exists. Objects join in Start and
 * leave in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRRemoteDetonator")]
public class SteamVRRemoteDetonator : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
		// The Contains check keeps an object from being listed twice.
		if(!remoteBombs.Contains(gameObject))
        {
            remoteBombs.Add(gameObject);
        }
	}

    void OnDestroy()
    {
        remoteBombs.Remove(gameObject);
    }

    public void OnLinkedTouch(bool isOn)
    {
        // trigger all registered bombs
        if(isOn)
        {
            foreach(GameObject b in remoteBombs)
            {
                // Destroyed entries still in the list are skipped.
                if (b)
                {
                    b.SendMessage("OnRemoteDetonator", isOn, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// This list is shared by all instances and lives across scene loads until entries are removed.
    /// </summary>
    public static List<GameObject> remoteBombs = new List<GameObject>();
}
