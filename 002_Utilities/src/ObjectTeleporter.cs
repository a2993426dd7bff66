/*
 * At start, places targetObject once at this object's world position and rotation; with no target
 * it does nothing.
 */
using UnityEngine;

[AddComponentMenu("Objects/Object Teleporter")]
public class ObjectTeleporter : MonoBehaviour
{
    public GameObject targetObject = null;

    // Use this for initialization
    void Start()
    {
        if (targetObject)
        {
            targetObject.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);
        }
    }

}
