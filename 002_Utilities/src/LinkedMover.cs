/*
 * Moves a shared time value between 0 and duration when touched on or off, and each frame sends it
 * to every listener as OnLinkedMovement and OnLinkedRotation. OnLinkedTouch sets the direction and
 * a back-dated start time; Update derives time from that start time, clamps it and stops moving at
 * either end.
 */
using UnityEngine;

public class LinkedMover : MonoBehaviour
{
 public bool isOn;
 public float duration;
 private bool isMoving;
 private float startTime;
 private float time;

 public bool canOn = true;

 public GameObject[] listeners = new GameObject[0];

 public void OnLinkedTouch(bool onState)
 {
  if (!canOn)
   return;

  if (!isOn && onState)
  {
   isOn = onState;
   // A new run only starts from a finished end; toggling mid-run flips isOn, so the current run
   // reverses from its present time value.
   if (time == 0)
   {
    isMoving = true;
    startTime = Time.time;
   }
   else
   {
    startTime = Time.time - time;
   }
  }
  else if (isOn && !onState)
  {
   isOn = onState;
   if (time == duration)
   {
    isMoving = true;
    startTime = Time.time;
   }
   else
   {
    // With duration 4 and time 3, startTime becomes now minus 1, so Update yields 4 minus 1 = 3
    // and the run continues downward from there.
    startTime = Time.time - (duration - time);
   }
  }
 }

 void Update()
 {
  if (isMoving)
  {
   if (isOn)
   {
    time = Time.time-startTime;
   }
   else
   {
    time = duration - (Time.time-startTime);
   }

   if (time > duration)
   {
    time = duration;
    isMoving = false;
   }
   if (time < 0)
   {
    time = 0;
    isMoving = false;
   }

   foreach (GameObject go in listeners)
   {
    if (go)
    {
     go.SendMessage("OnLinkedMovement", time, SendMessageOptions.DontRequireReceiver);
     go.SendMessage("OnLinkedRotation", time, SendMessageOptions.DontRequireReceiver);
    }
   }
  }
 }
}
