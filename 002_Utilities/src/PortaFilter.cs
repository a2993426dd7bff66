/*
 * Switches this part's disassembly rule once it has been turned 45 degrees or more: afterwards it
 * must be pulled straight down by 0.35 and needs no rotation. Nothing here switches the rule back.
 */
using UnityEngine;

[AddComponentMenu("Objects/PortaFilter")]
public class PortaFilter : MonoBehaviour
{
   
    Disassemble dis;

    // Use this for initialization
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }


    public void OnLinkedRotation(float angle)
    {
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }
        if (angle >= 45f)
        {
            dis.constrainDirection = new Vector3(0f, -1f, 0f);
            dis.constrainMandatory = true;
            dis.constrainDistance = 0.35f;
            dis.rotationDirection = Vector3.zero;
            dis.rotationMandatory = false;
            dis.rotationAngle = 0f;
        }
    }
}
