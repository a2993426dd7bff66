using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Blender.
/// 
/// This object must have Disassemble components on its component for proper function.
/// Its component objects will automatically added if missing.
/// Required components:
/// - Disassemble
/// - Button
/// - Jar Blade
/// - Speed
/// 
/// Be careful when modifying the code
/// </summary>
[AddComponentMenu("Objects/Blender")]
public class Blender : MonoBehaviour
{
    /// <summary>
    /// Only Off clears this, and nothing in this class sets it back, so once the blender is
    /// disassembled the knob can no longer start it.
    /// </summary>
    public bool canOn = true;

    // Rotation of direction for rotation
    public Vector3 linkedRotationDirection;

    // The power of the blending that this engine can deliver in degrees per second
    public float speed = 200;
        
    public bool on;
    public AudioClip onSoundClip;
    public AudioClip motorSoundClip;
    /// <summary>
    /// Another Blender instance; it is switched off together with this one when this one is
    /// disassembled.
    /// </summary>
    public Blender jarBlade;
    public Disassemble knob;

    // Disassemble controller
    Disassemble dis;

    // Motor audio as a property of engine which different to jarBlade
    AudioSource motorAudioSrc;

    // Velocity
    float velocity;
    
    // Start (loading when game is launched)
	protected void Start()
	{
        dis = GetComponent<Disassemble>();
        
        // Blender motor audio initialize
        if(motorSoundClip)
        {
            // The motor source lives on its own object placed at the blender's position once at
            // Start; it is not parented, so it stays where the blender was.
            GameObject go = new GameObject("Blender sound");
            motorAudioSrc = (AudioSource) go.AddComponent(typeof(AudioSource));
            go.transform.position = transform.position;
            motorAudioSrc.playOnAwake = false;
            motorAudioSrc.loop = true;
            motorAudioSrc.clip = motorSoundClip;
            motorAudioSrc.rolloffMode = AudioRolloffMode.Linear;
            motorAudioSrc.spatialBlend = 1f; // force 3D sound
        }
    }
    
    // Called once per frame
    protected void Update()
    {
        // Blender state check 
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled && !dis.isExploded)
        {
            // While disassembled but not exploded, neither the spin nor the coasting decay
            // advances, so the motion freezes until that state changes.
            return;
        }
        
        if(on)
        {
            // Blender rotation on linked rotation
            transform.Rotate(speed * linkedRotationDirection * Time.deltaTime);
            // Remembering the running speed lets the off branch coast down from the speed the
            // blender actually had.
            velocity = speed;
        }

        // Blender deceleration
        else
        {
            if(velocity > 0)
            {
                transform.Rotate(velocity * linkedRotationDirection * Time.deltaTime);
                // Slows by a quarter of the speed each second, so coasting always lasts about 4
                // seconds; at speed 200 velocity drops by 50 per second.
                velocity -= .25f * speed * Time.deltaTime;
                // Clamped so the blade never turns backwards on the last frame.
                if(velocity < 0) velocity = 0;
            }
        }
    }

    // On knob rotation receiver
    public IEnumerator OnLinkedRotation(float angle)
    {
        // Blender state check 
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            yield break;
        }

        // Blender cannot be switched on
        if (!canOn)
        {
            yield break;
        }

        // Knob above 30 degrees = Blender on
        if (Mathf.Abs(angle) > 30)
        {
            // Linear in the knob angle and equal to the default 200 at the 30 degree threshold; at
            // 60 degrees this gives 425.
            speed = 7.5f * Mathf.Abs(angle) - 25;
            
            // On sound player setup
            if (onSoundClip && !on)
            {
                // Set before the wait below, so a second call during that 0.25 s sees on and does
                // not replay the click.
                on = true;
                GameObject go = new GameObject("Blender Knob sound");
                AudioSource audiosrc = (AudioSource) go.AddComponent(typeof(AudioSource));
                go.transform.position = transform.position;
                audiosrc.playOnAwake = false;
                audiosrc.clip = onSoundClip;
                audiosrc.spatialBlend = 1f; // force 3D sound
                audiosrc.Play();
                // The temporary sound object lives exactly as long as its clip.
                Destroy(go, audiosrc.clip.length);

                // Motor Audio control
                if(motorAudioSrc)
                {
                    motorAudioSrc.pitch = speed/400;
                    // The motor starts a quarter second after the click sound.
                    yield return new WaitForSeconds(.25f);
                    motorAudioSrc.Play();
                }
            }

            // Normal Audio control
            if (motorAudioSrc)
            {
                // At 30 degrees this gives 0.5, at 120 degrees 0.6875; it overrides the pitch set
                // above once the wait has passed.
                motorAudioSrc.pitch = (0.25f / 120f) * Mathf.Abs(angle) + 0.4375f; // MAX speed = 120 , MAX player pitch = 0.7
            }
            on = true;
        }

        // Knob below 30 degrees = Blender off
        else if (on)
        {
            // Only reached while on, so repeated small angles do not replay the off click.
            on = false;
            
            // Off sound player setup
            if (onSoundClip)
            {
                GameObject go = new GameObject("Blender Knob sound");
                AudioSource audiosrc = (AudioSource) go.AddComponent(typeof(AudioSource));
                go.transform.position = transform.position;
                audiosrc.playOnAwake = false;
                audiosrc.clip = onSoundClip;
                audiosrc.spatialBlend = 1f; // force 3D sound
                audiosrc.Play();
                Destroy(go, audiosrc.clip.length);
                
                // Motor Audio control
                if(motorAudioSrc)
                {
                    yield return new WaitForSeconds(.25f);
                    motorAudioSrc.Pause();
                }
            }
        }
    }
    
    // Blender off variables
    private void Off()
    {
        // StartCoroutine runs synchronously up to the first yield, so the canOn check inside
        // passes and the off branch runs before canOn is cleared here.
        StartCoroutine(OnLinkedRotation(0));
        canOn = false;
    }
    
    // Blender set requirements
    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // When the Blender is disassembled
        if (distate == DisassembleState.Disassembled)
        {
            // Turn off engine
            Off();
            
            // Jarblade turn off
            if (jarBlade)
            {
                jarBlade.Off();
            }

            // Knob airspots setting
            if (knob)
            {
                // Turns the knob from a rotating control into a part held by a 0.5 constraint
                // along (0,0,-1) that disassembles once the constraint is exceeded.
                knob.rotationDirection = Vector3.zero;
                knob.rotationMandatory = false;
                knob.rotationAngle = 0.0f;
                knob.disassembleOnExceedConstraint = true;
                knob.constrainDirection = new Vector3(0, 0, -1);
                knob.constrainDistance = 0.5f;
                knob.constrainMandatory = true;
            }
        }
    }
}
