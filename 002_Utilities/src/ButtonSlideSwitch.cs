using UnityEngine;

/// <summary>
/// Button slide switch
/// 
/// Slides left/ right on the firm track (being programmed), and when the position value
/// passes the trigger position, sends an event to other listener objects.
/// This button remains in the state until it is back to its original position.
/// Can be affected only after it's assembled.
/// 
/// This object must have a Disassemble component on its component for proper function.
/// Its component object will automatically added if missing.
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/ButtonSlideSwitch")]
public class ButtonSlideSwitch : MonoBehaviour
{
    /// <summary>
    /// Cleared when disassembled and set again on reassembly.
    /// </summary>
    public bool canOn = true;
    public GameObject[] touchListeners = new GameObject[0];
    public bool isOn;
    public AudioClip onSoundClip;
    public AudioClip offSoundClip;
    
    // Timer that turns off Button rotation value to zero if the timer is set
    public float offTimer;

    // Invokes event when passing on an off distance
    public float onDistance;
    /// <summary>
    /// Keeping offDistance below onDistance gives hysteresis; with 0.8 and 0.2 the switch turns on
    /// past 0.8 and off only below 0.2.
    /// </summary>
    public float offDistance;

    // Linked Button value use
    public LinkedMovementMode linkedMovementMode = LinkedMovementMode.Translation;
    
    // Button status handler
    private Disassemble dis;

    // Loading when game start
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }

	// Force convenient function canOn process
    public void SetCanOn(bool canOn)
    {
        this.canOn = canOn;
    }

    // Button rotation sensor
    public void OnLinkedRotation(float angle)
    {
        // Identifies Linked Button control
        if (linkedMovementMode == LinkedMovementMode.Rotation)
        {
            DoLinkedMovement(angle); // Rotation control process
        }
    }

    // Button translation sensor
    public void OnLinkedMovement(float deltadist)
    {
        if (linkedMovementMode == LinkedMovementMode.Translation)
        {
            DoLinkedMovement(deltadist); // Translation control process
        }
    }

	// Button control process
    private void DoLinkedMovement(float distance)
    {
        // Check whether the Button has been turned on / off
        bool touch = false;

        // Prevent duplicate occurrences and define points on and off
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            // A disassembled switch neither changes state nor forwards movement to listeners.
            return;
        }
        if (!canOn)
        {
            return;
        }

		// setting linkedButton value when Linked Button distance is bigger than onDistance or smaller than offDistance
		// Initialize
        if (!isOn && distance > onDistance)
        {
            isOn = true;
            touch = true;
            if (offTimer > 0)
            {
                // The timer later runs DoLinkedMovement(0), which turns the switch off only while
                // offDistance is above 0.
                Invoke("OffTimer", offTimer);
            }
        }
        // Checked after the on case, so when offDistance exceeds onDistance a single call can turn
        // the switch on and straight back off.
        if (isOn && distance < offDistance)
        {
            isOn = false;
            touch = true;
            if (offTimer > 0)
            {
                // Cancels the pending auto off, so a manual off is not followed by a second one.
                CancelInvoke("OffTimer");
            }
        }
        if (touch)
        {
			// Turning on / off audio setting
            if (isOn && onSoundClip || !isOn && offSoundClip)
            {
                GameObject go = new GameObject("Button sound");
                AudioSource audiosrc = (AudioSource)go.AddComponent(typeof(AudioSource));
                go.transform.position = transform.position;
                audiosrc.playOnAwake = false;
                audiosrc.rolloffMode = AudioRolloffMode.Linear;
                audiosrc.spatialBlend = 1f;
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
        }

        // Button Processor containing listener - player(Rope, Baby grike, etc), listener = In case of touchListner, the object with button information
        foreach (GameObject listener in touchListeners)
        {
			// Push the value of a linked button it receives to the listener
			// This part is the end of the linked Button control
            if (!listener)
            {
                continue;
            }
            // Every movement is forwarded, but OnLinkedTouch is sent only when the state actually
            // changed.
            listener.SendMessage("OnLinkedMovement", distance, SendMessageOptions.DontRequireReceiver);
            if (touch)
            {
                listener.SendMessage("OnLinkedTouch", isOn, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

	// Button state initialization
    private void OffTimer()
    {
        DoLinkedMovement(0);
    }
    
    // Button State event receiver when Button state changes
    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            // Sent before canOn is cleared, because DoLinkedMovement returns at once when canOn is
            // false.
            OnLinkedMovement(0);
            canOn = false;
        }
        else
        {
            canOn = true;
        }
    }
}
