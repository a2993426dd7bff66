/*
 * Converts a motor angle into back-and-forth sliding: each OnLinkedMotor call places the object at
 * its start position plus radius times the sine of the angle along linkedTranslationDirection, so
 * 90 degrees gives +radius and 270 gives -radius.
 */
using UnityEngine;

[AddComponentMenu("Objects/Motor Linear Shaft")]
public class MotorLinearShaft : MonoBehaviour
{
    public float radius = 1f;
    public Vector3 linkedTranslationDirection;

    private Disassemble dis;
    private Vector3 oriPosition;

    // Use this for initialization
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
        this.oriPosition = this.transform.localPosition;
    }

    public void OnLinkedMotor(float rotationAngle)
    {
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }

        this.transform.localPosition = oriPosition + this.radius * Mathf.Sin(Mathf.Deg2Rad * rotationAngle) * this.linkedTranslationDirection;
    }
}
