/*
 * Forwards trigger enter and exit events to the configured UnityEvents, but only for colliders
 * whose GameObject is listed in onCollisionWith.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class LinkedTrigger : MonoBehaviour
{
 /// <summary>
 /// A concrete subclass is needed so that a UnityEvent with a Collider argument can be serialized
 /// and edited in the Inspector.
 /// </summary>
 [Serializable]
 public class LinkedTriggerEvent : UnityEvent<Collider>
 {
 }

 public LinkedTriggerEvent triggerEnterAction;
 public LinkedTriggerEvent triggerExitAction;
 public GameObject[] onCollisionWith = new GameObject[0];

 void Start()
 {
 }

 public void OnTriggerEnter(Collider other)
 {
  bool result = false;
  foreach (GameObject go in onCollisionWith)
  {
   // Compares the collider's own GameObject, so listing a parent object does not match a collider
   // on one of its children.
   if (go == other.gameObject)
   {
    result = true;
    break;
   }
  }

  if (result && triggerEnterAction != null)
  {
   triggerEnterAction.Invoke(other);
  }
 }

 public void OnTriggerExit(Collider other)
 {
  bool result = false;
  foreach (GameObject go in onCollisionWith)
  {
   if (go == other.gameObject)
   {
    result = true;
    break;
   }
  }

  if (result && triggerExitAction != null)
  {
   triggerExitAction.Invoke(other);
  }
 }
}
