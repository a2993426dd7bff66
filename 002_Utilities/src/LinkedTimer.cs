/*
 * Calls timerAction once after timerDuration, or every repeatDuration after that if repeat is set,
 * and starts in Start when autoStart is on.
 */
using UnityEngine;
using UnityEngine.Events;

public class LinkedTimer : MonoBehaviour
{
 public float timerDuration;
 public float repeatDuration;
 public UnityEvent timerAction;
 public bool autoStart = true;
 public bool repeat = true;

 void Start()
 {
  if (autoStart)
   StartTimer();
 }

 public void StartTimer()
 {
  // Cancels any earlier schedule, so restarting never leaves two timers running.
  StopTimer();
  if (repeat)
  {
   InvokeRepeating("OnTimer", timerDuration, repeatDuration);
  }
  else
  {
   Invoke("OnTimer", timerDuration);
  }
 }

 public void StopTimer()
 {
  CancelInvoke();
 }

 private void OnTimer()
 {
  if (timerAction != null)
  {
   timerAction.Invoke();
  }
 }
}
