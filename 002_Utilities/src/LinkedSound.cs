/*
 * Plays or stops every AudioSource under this object after separate delays when touched on or off.
 * Each coroutine sets the on flag before waiting, so a later touch cancels an earlier pending
 * play. A disassemble message forces a final play or stop, chosen by negateDisassembly, and then
 * locks out further touches.
 */
using UnityEngine;
using System.Collections;

public class LinkedSound : MonoBehaviour
{
 public bool on;
 public float emitterOnDelay;
 public float emitterOffDelay;
 public bool negateDisassembly;

 public bool canOn = true;

 public void OnLinkedTouch(bool onState)
 {
  if (!canOn)
   return;

  if (!on && onState)
  {
   StartCoroutine(On());
  }
  else if (on && !onState)
  {
   StartCoroutine(Off());
  }
 }

 IEnumerator On()
 {
  if (canOn && !on)
  {
   on = true;
   yield return new WaitForSeconds(emitterOnDelay);
   if (!on)
    yield break;

   AudioSource[] childSystems = GetComponentsInChildren<AudioSource>();
   foreach (AudioSource source in childSystems)
   {
    if (source)
    {
     source.Play();
    }
   }
  }
 }

 IEnumerator Off()
 {
  // A pending On coroutine sees on cleared after its delay and plays nothing.
  on = false;
  yield return new WaitForSeconds(emitterOffDelay);

  AudioSource[] childSystems = GetComponentsInChildren<AudioSource>();
  foreach (AudioSource source in childSystems)
  {
   if (source)
   {
    source.Stop();
   }
  }
 }

 public void OnLinkedDisassemble(DisassembleState distate)
 {
  if (distate != DisassembleState.Assembled)
  {
   if (negateDisassembly)
   {
    StartCoroutine(On());
   }
   else
   {
    StartCoroutine(Off());
   }
   // This is set only after the coroutine starts, because On checks canOn before its first yield;
   // clearing it first would skip the play.
   canOn = false;
  }
 }
}
