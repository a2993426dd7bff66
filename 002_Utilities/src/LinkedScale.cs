/*
 * Sets local scale to one plus the received distance times linkedScaleDirection when it gets
 * OnLinkedMovement, and ignores updates once the Disassemble component reports Disassembled or
 * after a non-Assembled disassemble message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkedScale : MonoBehaviour
{
 public Vector3 linkedScaleDirection;
 private Disassemble dis;

 public bool canOn = true;

 protected void Start()
 {
  dis = GetComponent<Disassemble>();
 }

 public void OnLinkedMovement(float dist)
 {
  if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
   return;

  if (!canOn)
   return;

  transform.localScale = (new Vector3(1, 1, 1)) + dist * linkedScaleDirection;
 }

 public void OnLinkedDisassemble(DisassembleState distate)
 {
  // Any state other than Assembled freezes the scale permanently.
  if (distate != DisassembleState.Assembled)
  {
   canOn = false;
  }
 }
}
