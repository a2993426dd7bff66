/*
 * Runs a pump button: OnTouch flips isOn and starts TurnOnOffPump, which plays the on sound,
 * blinks the button texture once a second for up to extractionTime ticks, then switches off. Water
 * particles named emitterName play on the chosen portafilter only while the pump is on and the
 * knob reported through OnLinkedRotation is open. While this pump runs the other buttons get
 * OnButtonEnable(false), and a disassembled prerequisite locks this button off. isOn, shootWater
 * and canOn are shared by all these paths.
 */
using UnityEngine;
using System.Collections;

[ AddComponentMenu("Objects/WaterShot") ]
public class WaterShot: MonoBehaviour
{
	public Disassemble[] portafilterTargets;
	public Disassemble[] prereqEspressos;
	public GameObject[] otherButtons;
	public Texture2D offButtons;
	public Texture2D onButtons;
	public AudioClip onSoundClip;
	public AudioClip pumpSoundClip;
	public AudioClip offSoundClip;
	/// <summary>
	/// Counted in one-second ticks, each two half-second waits, so 18 gives about 18 seconds of
	/// blinking.
	/// </summary>
	public float extractionTime = 18f;
	public string emitterName = "Water";
	float currentTime;
	bool isOn;
    bool shootWater;
	bool canOn = true;
	
	private Disassemble activePortafilter;
	
	private AudioSource pumpAudioSrc;
    // Use this for initialization
    protected void Start()
    {
		if (pumpSoundClip)
		{
			// The looping pump sound sits on its own object placed once at this position; it is
			// not parented, so it stays put if the button moves.
			GameObject pumpSoundObject = new GameObject("Pump sound");
			pumpAudioSrc = pumpSoundObject.AddComponent<AudioSource>();
			pumpSoundObject.transform.position = transform.position;
			pumpAudioSrc.playOnAwake = false;
			pumpAudioSrc.loop = true;
			pumpAudioSrc.clip = pumpSoundClip;
			pumpAudioSrc.rolloffMode = AudioRolloffMode.Linear;
			pumpAudioSrc.spatialBlend = 1.0f;
		}
    }
	
	public void OnTouch()
	{
		// Touches are ignored while another button or a prerequisite has disabled this one.
		if (!canOn)
			return;
		
		isOn = !isOn;
		
		// A touch that turns the pump off also starts a run; the one already running sees isOn
		// false at its next tick check and ends.
		StartCoroutine(TurnOnOffPump());
		
		foreach (GameObject go in otherButtons)
		{
			go.SendMessage("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnButtonEnable(bool isEnable)
	{
		canOn = isEnable;
		
		GetComponent<Renderer>().materials[0].mainTexture = isEnable ? onButtons : offButtons;
	}
	
	public void OnLinkedDisassemble()
	{
		// Any one disassembled prerequisite forces the pump off and keeps canOn false until
		// OnButtonEnable(true) arrives.
		foreach (Disassemble d in prereqEspressos)
		{
			if (d.GetDisassembled())
			{
				isOn = false;
				shootWater = false;
				canOn = false;
				
				GetComponent<Renderer>().materials[0].mainTexture = offButtons;
				break;
			}
		}
		
		TurnOnOffWater();
		
		StartCoroutine(TurnOnOffPump());
	}

    public void OnLinkedRotation(float angle)
    {
        // While off the knob's state is only noted, so a pump started with it open pours at once.
        if (!isOn)
        {
            shootWater = angle > 5.0f;
            return;
        }
        
		bool knobOpen;
		// Above 5 counts as open, so 3 is closed and 6 is open.
		if (angle > 5.0f)
			knobOpen = true;
		else
			knobOpen = false;
		
		// Particles are touched only when the open state changes.
		if (knobOpen != shootWater)
		{
			shootWater = knobOpen;
			TurnOnOffWater();
		}
    }

    void TurnOnOffWater()
    {
		ParticleSystem[] particleSystems;
		
		// Every matching emitter on every target is stopped first.
		foreach (Disassemble d in portafilterTargets)
		{
			particleSystems = d.gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in particleSystems)
			{
				if (ps.name == emitterName)
				{
					ps.Stop();
				}
			}
			
			// Picks the target before the first disassembled one, or the last when none is: with
			// three targets and only the second disassembled, the first is used. At least one
			// target is needed, as the selection below uses it.
			for (int i = 0; i < portafilterTargets.Length; i++)
			{
				activePortafilter = portafilterTargets[i];
				if (i < portafilterTargets.Length-1)
				{
					if (portafilterTargets[i+1].GetDisassembled())
						break;
				}
			}
		}
		
        particleSystems = activePortafilter.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in particleSystems)
		{
			if (ps.name == emitterName)
			{
				if (isOn && shootWater)
				{
					ps.Play();
				}
				else
				{
					ps.Stop();
				}
			}
		}
    }
	
	IEnumerator TurnOnOffPump()
	{
		// While an earlier run is still counting, this waits a single frame before going on.
		if (currentTime > 0.0f)
			yield return 0;
		
		TurnOnOffWater();
		
		if (isOn && onSoundClip && pumpAudioSrc)
		{
			GameObject audioObj = new GameObject("Button On sound");
			AudioSource audioSrc = audioObj.AddComponent<AudioSource>();
			audioObj.transform.position = transform.position;
			audioSrc.playOnAwake = false;
			audioSrc.clip = onSoundClip;
			audioSrc.spatialBlend = 1.0f;
			audioSrc.Play();
			
			// The pump loop starts a quarter second after the click sound begins.
			yield return new WaitForSeconds(0.25f);
			
			pumpAudioSrc.Play();
			
			Destroy(audioObj, audioSrc.clip.length);
		}
		
		// Ends early when isOn or canOn turns false, noticed only at the next tick, so within
		// about one second.
		while (currentTime < extractionTime && isOn && canOn)
		{
			print("water shot: " + currentTime);
			
			GetComponent<Renderer>().materials[0].mainTexture = offButtons;
			
			yield return new WaitForSeconds(0.5f);
			
			GetComponent<Renderer>().materials[0].mainTexture = onButtons;
			
			yield return new WaitForSeconds(0.5f);
			
			currentTime++;
		}
		
		// Every run ends here with the timer reset and the pump off, which also stops its water.
		currentTime = 0.0f;
		
		isOn = false;
		
		TurnOnOffWater();
		
		if (pumpAudioSrc)
			pumpAudioSrc.Pause();
		
		// isOn is always false at this point, so only the clip and pump source decide whether the
		// off sound plays.
		if (!isOn && offSoundClip && pumpAudioSrc)
		{
			GameObject audioObj = new GameObject("Button Off sound");
			AudioSource audioSrc = audioObj.AddComponent<AudioSource>();
			audioObj.transform.position = transform.position;
			audioSrc.playOnAwake = false;
			audioSrc.spatialBlend = 1.0f;
			audioSrc.clip = offSoundClip;
			audioSrc.Play();
			
			Destroy(audioObj, audioSrc.clip.length);
		}
	}
}
