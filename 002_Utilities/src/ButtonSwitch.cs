using UnityEngine;

/// <summary>
/// Button.
/// 
/// This obejct must have a Disassemble component on its component for proper function.
/// Its component object will automatically added if missing.
/// When click event comes from outside, the Button changes its rotation (if not singleState)
/// and sends an event to its listener objects.
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/ButtonSwitch")]
public class ButtonSwitch : MonoBehaviour
{
    public bool canOn = true;
    public GameObject[] touchListeners = new GameObject[0];
    public bool isOn;
    /// <summary>
    /// After one touch the button ignores further touches until SetCanOn turns it back on.
    /// </summary>
    public bool singleShot;
    /// <summary>
    /// With singleState, isOn never changes, so every touch repeats the same branch and the same
    /// offset.
    /// </summary>
    public bool singleState;
    public AudioClip onSoundClip;
    public AudioClip offSoundClip;
    public Vector3 offRotate;
    public Vector3 onRotate;
    public Vector3 offTranslate;
    public Vector3 onTranslate;
    
    public float offTimer;
    
    private Disassemble dis;
    /// <summary>
    /// Remembers a disable request that arrived while the off timer was pending.
    /// </summary>
    private bool canOnPending;

    // Program loading during game start
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }

	// Force a large, convenient function - a linked Button usage process coming from outside
    public void SetCanOn(bool canOn)
    {
        // Disabling is deferred while the off timer is pending, so the timed touch that resets the
        // button can still run.
        if (!canOn && IsInvoking("OffTimer"))
        {
            canOnPending = true;
        }
        else
        {
            this.canOn = canOn;
        }
    }

	// Button state reset
    private void OffTimer()
    {
        // Must run before canOn is cleared, or OnTouch would return without resetting the button.
        // A single-shot touch cleared canOn already; the reset touch clears it again.
        if (singleShot)
        {
            canOn = true;
        }
        OnTouch();
        if (canOnPending)
        {
            canOn = false;
            canOnPending = false;
        }
    }

    // Button processor
    public void OnTouch()
    {
		// A matching function to prevent duplicate conflicts, Key control is a method that allows control-free, simple up / down keys.
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }
        if (!canOn)
        {
            return;
        }
        
        // isOn : Turns on and off the button when it turns off - maintaining state
        if (!singleState)
        {
            isOn = !isOn;
        }
        
        // canOnece a single one-shot engine otherwise one-use stop
        if (singleShot)
        {
            // Only later touches are blocked; this one still runs to the end.
            canOn = false;
        }

        // Process when the button is pressed when it's turned on
        if (isOn)
        {
            // Button position change when turned on
            transform.Translate(transform.TransformVector(onTranslate), Space.World);
            // Rotates relative to the current local rotation by the length of onRotate in degrees
            // about its direction; (0,0,30) turns 30 degrees about z.
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(onRotate.magnitude, onRotate);
            if (dis && dis.rotationDirection != Vector3.zero)
            {
                // Tells the Disassemble the part of the turn along its own axis; onRotate (0,0,30)
                // with direction (0,0,1) gives 30.
                dis.SetDistanceRotated(Vector3.Dot(onRotate, dis.rotationDirection));
            }
            
            // linked button setting when offTimer is on
            if (offTimer > 0)
            {
                // Schedules an automatic second touch that turns the button back off.
                Invoke("OffTimer", offTimer);
            }
        }
        // Process when the button is pressed when it's turned off
        else
        {
            // Button position change when turned off
            transform.Translate(transform.TransformVector(offTranslate), Space.World);
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(offRotate.magnitude, offRotate);
            if (dis && dis.rotationDirection != Vector3.zero)
            {
                dis.SetDistanceRotated(Vector3.Dot(offRotate, dis.rotationDirection));
            }
            if (offTimer > 0)
            {
                // A manual off cancels the pending timer, so the button is not toggled a second
                // time, and applies a disable request that waited for it.
                CancelInvoke("OffTimer");
                if (canOnPending)
                {
                    canOn = false;
                    canOnPending = false;
                }
            }
        }
        
        // sound process when the button is on/off
        if (isOn && onSoundClip || !isOn && offSoundClip)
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

        // Sending messages to listeners of a button
        foreach (GameObject listener in touchListeners)
        {
            // Every listener entry must be set; unlike the slide switch, empty entries are not
            // skipped.
            listener.SendMessage("OnLinkedTouch", isOn, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Deactivate the button unless it is assembled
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
