using UnityEngine;

/// <summary>
/// Brake.
/// 
/// Sends trigger values to a motorized wheel on rotation event,
/// so that a wheel increasinly slows down to make the case seem like it's braked.
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/Brake")]
public class Brake : MonoBehaviour
{
    // Linked motorized Wheel
    public Momentum wheel;
    
    // Maximum Rotation angle
    public float maxAngle = 90f;
    
    // minimal slow down rpm
    public float minDrag = 100f;
    
    // maximum slow down rpm
    public float maxDrag = 1000f;

    // Rotation sensor
    public void OnLinkedRotation(float angle)
    {
        if (wheel)
        {
            // Linear from minDrag at 0 to maxDrag at maxAngle; 45 degrees with the defaults gives
            // 550. The sign of the angle is ignored, angles past maxAngle go above maxDrag, and
            // maxAngle must not be zero.
            wheel.drag = minDrag + (Mathf.Abs(angle) * (maxDrag - minDrag) / maxAngle);
        }
    }
}
