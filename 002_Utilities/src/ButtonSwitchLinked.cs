using UnityEngine;

/// <summary>
/// Button Switch Linked.
/// 
/// On touch event with the active parent button, the button changes its position and rotation
/// for sending linked events to target Button objects for desired control.
/// This obejct must have a Disassemble component on its component for proper function.
/// Its component object will automatically added if missing.
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/ButtonSwitchLinked")]
public class ButtonSwitchLinked : MonoBehaviour
{   
    public bool canOn = true;
    
    public GameObject[] touchListeners = new GameObject[0];
    public bool isOn;
    public bool singleShot;
    public AudioClip onSoundClip;
    public AudioClip offSoundClip;
    public Vector3 offRotate;
    public Vector3 onRotate;
    public Vector3 offTranslate;
    public Vector3 onTranslate;
    
    private Disassemble dis;

    // Program loading during game start
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }
    
    // Button touch event triggering from parent linked button sync controller to update the button toggling
    public void OnLinkedToggle()
    {
        // Flips the button to the opposite state through the normal touch path.
        OnLinkedTouch(!isOn);
    }

    // Make event center - Method that Button sensor Button information from parent button
    public void OnLinkedTouch(bool onState)
    {
        // Prevent duplication of child button Disassemble information from parent button
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }
        
        // Manage disabled buttons
        if (!canOn)
        {
            return;
        }
        
        // Button information change from parent button
        if (!isOn && onState)
        {
            // Only a real change of state moves the button; a repeated state returns below without
            // sound or forwarding.
            isOn = onState;
            transform.Translate(transform.TransformVector(onTranslate), Space.World);
            // Rotate with a Vector3 applies Euler angles in local space.
            transform.Rotate(onRotate);
        }
        else if (isOn && !onState)
        {
            isOn = onState;
            transform.Translate(transform.TransformVector(offTranslate), Space.World);
            transform.Rotate(offRotate);
        }
        else
        {
            // This early return keeps buttons linked to each other from sending the same state
            // back and forth forever.
            return;
        }
        
        // state control for sync button setting after sending sync onLinkedTouch event to target buton
        if (singleShot)
        {
            // After one state change this button ignores all later events.
            canOn = false;
        }
        
        // Make sound and realistic sync effect of button 
        if (onSoundClip && offSoundClip)
        {
            GameObject go = new GameObject("Button sound");
            AudioSource audiosrc = (AudioSource)go.AddComponent(typeof(AudioSource));
            go.transform.position = transform.position;
            audiosrc.playOnAwake = false;
            audiosrc.rolloffMode = AudioRolloffMode.Linear;
            audiosrc.spatialBlend = 1f; // force 3D sound
            if (isOn)
            {
                audiosrc.clip = onSoundClip;
            }
            else
            {
                audiosrc.clip = offSoundClip;
            }
            audiosrc.Play();
            Destroy(go, audiosrc.clip.length);
        }

        // Sending onLinkedTouch event to target listener button
        foreach (GameObject listener in touchListeners)
        {
            // Every listener entry must be set; empty entries are not skipped.
            listener.SendMessage("OnLinkedTouch", isOn, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Sync button disable unless it is assembled
    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // Any state other than Assembled disables the button; nothing in this class enables it
        // again.
        if (distate != DisassembleState.Assembled)
        {
            canOn = false;
        }
    }
}
