/*
 * OnLinkedTouch or OnLinkedToggle starts the On or Off coroutine only when the requested state
 * differs. These set the on flag at once, then switch colliders and sound, sometimes after short
 * real-time waits. Update reads on each frame to accelerate, hold speed or coast, and
 * SetDisassembleRenable runs once coasting reaches zero velocity. OnLinkedDisassemble switches the
 * motor off and clears canOn for good, while a disassembled, unexploded motor stops updating
 * entirely.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Spins this transform about linkedRotationDirection with velocity ramping to speed when on and damping
/// down when off, and broadcasts its angle to listeners.
/// </summary>
[AddComponentMenu("Objects/Motor")]
public class Motor : MonoBehaviour
{
	public bool on = false; // is the motor on?
	public bool canOn = true;
	public float speed = 200.0f;
	/// <summary>
	/// Fraction of speed lost per second when off: 0.1 with speed 200 removes 20 degrees per
	/// second, so coasting from full speed lasts 10 seconds.
	/// </summary>
	public float damping = 0.1f;
	/// <summary>
	/// Fraction of speed gained per second when on: 10 with speed 200 adds 2000, reaching full
	/// speed in 0.1 seconds.
	/// </summary>
	public float ramping = 10.0f;
	public GameObject[] motorListeners = new GameObject[0];
	public bool renableCollisionsOnDisassemble = true;
	/// <summary>
	/// When true, listeners get the accumulated rotation, which grows past 360; otherwise the local
	/// Euler angles, which wrap into 0 to 360. Example: after one and a quarter turns about y, 450
	/// versus 90.
	/// </summary>
	public bool absoluteTotalRotation = false;
	public Vector3 linkedRotationDirection;

	public AudioClip motorOnSoundClip;
	public AudioClip motorSoundClip;
	public AudioClip motorOffSoundClip;

    private Disassemble dis;
    private AudioSource motorAudioSrc = null;
    private float velocity = 0f;
    private Vector3 totalRotation = Vector3.zero;

    private Vector3 rotationDelta = Vector3.zero;


	public float GetVelocity()
	{
		return this.velocity;
	}

	// Use this for initialization
	protected void Awake()
	{
        dis = GetComponent<Disassemble>();


        if (motorSoundClip)
        {
			GameObject go = new GameObject("Motor sound");
			this.motorAudioSrc = go.AddComponent<AudioSource>();
			go.transform.SetParent(this.transform, false);
			this.motorAudioSrc.playOnAwake = false;
			this.motorAudioSrc.loop = true;
			this.motorAudioSrc.clip = this.motorSoundClip;
			this.motorAudioSrc.rolloffMode = AudioRolloffMode.Linear;
			this.motorAudioSrc.spatialBlend = 1.0f;
        }
	}

	// Update is called once per frame
	protected void Update()
	{
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled && !dis.isExploded)
        {
			return;
		}

        // Uses the velocity from the previous frame; the change computed below takes effect next
        // frame.
        rotationDelta = velocity * linkedRotationDirection * Time.deltaTime;

        if (on)
        {
            transform.Rotate(rotationDelta);

            totalRotation += rotationDelta;

            if (velocity < speed)
            {
                velocity += ramping * speed * Time.deltaTime;
                if (velocity > speed)
                    velocity = speed;
            }
            else if (velocity > speed)
            {
                // A lowered speed is reached at the same rate, e.g. 800 to 400 in 0.1 s.
                velocity -= ramping * speed * Time.deltaTime;
                if (velocity < speed)
                    velocity = speed;
            }
        }
        else if (velocity > 0)
        {
            transform.Rotate(rotationDelta);

            totalRotation += rotationDelta;

            velocity -= damping * speed * Time.deltaTime;
            if (velocity < 0)
                velocity = 0f;
            // Only reached in the coasting branch, so this runs once, on the frame velocity is
            // clamped to zero.
            if (velocity == 0)
                SetDisassembleRenable(true);
        }

        foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				// The angle is projected onto linkedRotationDirection, so a non-unit direction
				// scales what listeners receive.
				link.SendMessage("OnLinkedMotor", Vector3.Dot(this.absoluteTotalRotation ? this.totalRotation : this.transform.localEulerAngles, this.linkedRotationDirection), SendMessageOptions.DontRequireReceiver);
			}
		}
    }

    public void ChangePlayingClip(AudioClip newClip)
    {
        if (this.canOn && this.on)
        {
			// Restarts the looping source so the new clip plays from its start; ignored while off.
			if (this.motorAudioSrc.isPlaying)
				this.motorAudioSrc.Stop();
            this.motorAudioSrc.clip = newClip;
			this.motorAudioSrc.Play();
        }
    }
    // motor toggle
	public void OnLinkedToggle()
    {
        OnLinkedTouch(!on);
    }

    public void OnLinkedTouch(bool onState)
    {
        // Repeated requests for the current state start nothing.
        if (this.canOn && this.on != onState)
        {
            if (onState) StartCoroutine(On());
            else StartCoroutine(Off());
        }
    }


    private IEnumerator On()
	{
		if (this.canOn && !this.on)
		{
			this.on = true;

            // Disables non-trigger colliders and strips rigidbodies so running parts do not
            // collide.
            SetColliders(false);

			if (this.motorAudioSrc)
			{
				if (this.motorOnSoundClip)
				{
					GameObject go = new GameObject("Motor On sound");
					AudioSource audiosrc = go.AddComponent<AudioSource>();
					go.transform.SetParent(this.transform, false);
					audiosrc.playOnAwake = false;
					audiosrc.clip = this.motorOnSoundClip;
					audiosrc.rolloffMode = AudioRolloffMode.Linear;
					audiosrc.spatialBlend = 1.0f;
					audiosrc.Play();
					// Real-time wait, so a paused timescale does not stall it.
					yield return new WaitForSecondsRealtime(this.motorOnSoundClip.length);
					Destroy(go);
				}
				else
				{
					yield return new WaitForSecondsRealtime(0.25f);
				}

				// Off may have run during the wait; the loop then stays silent.
				if (this.on && !this.motorAudioSrc.isPlaying)
				{
					this.motorAudioSrc.Play();
				}
			}
		}
	}

    private IEnumerator Off()
    {
        if (this.on)
		{
			this.on = false;

            if (this.motorAudioSrc)
			{
				if (this.motorOffSoundClip)
				{
					// With an off clip the loop pauses immediately; without one it keeps playing
					// 0.25 s longer.
					this.motorAudioSrc.Pause();
					GameObject go = new GameObject("Motor Off sound");
					AudioSource audiosrc = go.AddComponent<AudioSource>();
					go.transform.SetParent(this.transform, false);
					audiosrc.playOnAwake = false;
					audiosrc.clip = this.motorOffSoundClip;
					audiosrc.rolloffMode = AudioRolloffMode.Linear;
					audiosrc.spatialBlend = 1.0f;
					audiosrc.Play();
					Destroy(go, this.motorOffSoundClip.length);
				}
				else
				{
					yield return new WaitForSecondsRealtime(0.25f);
					this.motorAudioSrc.Pause();
				}
			}
		}
	}

	private void SetColliders(bool colliderState)
	{
        foreach (Collider co in this.GetComponentsInChildren<Collider>())
        {


            Disassemble coDis = co.GetComponent<Disassemble>();
            // Parts already disassembled are left alone.
            if (coDis && coDis.GetDisassembleState() == DisassembleState.Disassembled)
                continue;
            // Only when the motor itself disables re-enabling does it push colliderState into each
            // child's flag.
            if (coDis && renableCollisionsOnDisassemble == false)
                coDis.renableCollisionsOnDisassemble = colliderState;



            if (co.GetComponent<Rigidbody>())
                Destroy(co.GetComponent<Rigidbody>());
            if (!co.isTrigger)
				co.enabled = colliderState;
		}

		foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				// SendMessage also reaches private methods, so linked MotorLinked objects repeat
				// this on their own children.
				link.SendMessage("SetColliders", colliderState, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void SetDisassembleRenable(bool colliderState)
	{
		foreach (Disassemble dis in this.GetComponentsInChildren<Disassemble>())
		{
			if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
				continue;
			if (dis && renableCollisionsOnDisassemble == false)
				dis.renableCollisionsOnDisassemble = colliderState;
		}

		foreach (GameObject link in this.motorListeners)
		{
			if (link)
			{
				link.SendMessage("SetDisassembleRenable", colliderState, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{
			// Off runs synchronously up to its first yield, so on is already false before canOn is
			// cleared.
			StartCoroutine(Off());
			this.canOn = false;
		}
	}
}
