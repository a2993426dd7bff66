/*
 * Drives one espresso button: a touch starts a timed shot that plays particle effects on the
 * active portafilter, loops a pump sound and blinks the button texture. OnTouch and
 * OnLinkedDisassemble both start the TurnOnOffEspresso coroutine, which shares isOn, canOn and
 * currentTime with them. A running shot is ended by clearing isOn or canOn, not by stopping the
 * coroutine. OnButtonEnable messages lock the other buttons while a shot runs.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/EspressoShot")]
public class EspressoShot : MonoBehaviour {
	/* Targets whose particle systems are toggled on/off */
	public Disassemble[]	portafilterTargets;
	/// <summary>
	/// Counted in loop passes of one second each, so 18 gives a shot of about 18 seconds.
	/// </summary>
	public float  			extractionTime			= 18f;
	
	public Disassemble[]	prereqEspressos;
	
	/* Other espresso control buttons */
	public GameObject[]		otherButtons;
	public Texture2D		offButtons;
	public Texture2D		onButtons;
	
	public AudioClip		onSoundClip;
	public AudioClip		pumpSoundClip;
	public AudioClip		offSoundClip;
	
	/* states */
	private bool			canOn				= true;
	/// <summary>
	/// Seconds counted in the current shot. A value above zero means a coroutine is still counting.
	/// </summary>
	private float			currentTime;
	
	public bool				isOn;
	private bool			disassembled;
	
	private Disassemble activePortafilter;
	
	private AudioSource pumpAudioSrc;
	
	/// <summary>
	/// The pump gets its own looping source at this position, so it can be paused apart from the
	/// one-shot on and off sounds.
	/// </summary>
	protected void Start() {
		if ( pumpSoundClip ) {
			GameObject pumpSoundObject = new GameObject("Pump sound");
			pumpAudioSrc	= pumpSoundObject.AddComponent<AudioSource>();
			pumpSoundObject.transform.position = this.transform.position;
			pumpAudioSrc.playOnAwake= false;
			pumpAudioSrc.loop	   = true;
			pumpAudioSrc.clip	   = pumpSoundClip;
			pumpAudioSrc.rolloffMode= AudioRolloffMode.Linear;
			pumpAudioSrc.spatialBlend= 1.0f;
		}
	}
	
	public void OnTouch() {
		if ( !canOn )
			return;
		
		isOn = !isOn;
		StartCoroutine(TurnOnOffEspresso());
		
		// Locks the other buttons while this shot is on and frees them when it is toggled off.
		foreach ( GameObject otherButton in otherButtons )
			otherButton.SendMessage("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnButtonEnable( bool isEnable ) {
		canOn = isEnable;
		GetComponent<Renderer>().materials[0].mainTexture = isEnable ? onButtons : offButtons;
	}
	
	/// <summary>
	/// The button is only locked if a prerequisite espresso reports itself disassembled. The
	/// coroutine runs either way, so the particles match isOn.
	/// </summary>
	public void OnLinkedDisassemble( DisassembleState distate ) {
		if ( distate == DisassembleState.Disassembled ) {
			foreach ( Disassemble ds in prereqEspressos ) {
				if ( ds.GetDisassembled() ) {
					isOn = false;
					canOn = false;
					disassembled = true;
					currentTime = 0f;
					GetComponent<Renderer>().materials[0].mainTexture = offButtons;
					break;
				}
			}
			StartCoroutine(TurnOnOffEspresso());
		}
	}
	
	IEnumerator TurnOnOffEspresso() {
		
		foreach ( Disassemble portafilterTarget in portafilterTargets ) {
			ParticleSystem[] emitters = portafilterTarget.GetComponentsInChildren<ParticleSystem>();
			foreach ( ParticleSystem emitter in emitters ) {
				emitter.Stop();
			}
			
			// Picks the portafilter just before the first disassembled one, or the last one if
			// none is. For A, B, C with B disassembled, it stops at A.
			for ( int idx = 0 ; idx < portafilterTargets.Length ; idx ++ ) {
				activePortafilter = portafilterTargets[idx];
				if ( idx < portafilterTargets.Length - 1 && portafilterTargets[idx + 1].GetDisassembled() )
					break;
			}
		}
		
		ParticleSystem[] emitters2 = activePortafilter.GetComponentsInChildren<ParticleSystem>();
		foreach ( ParticleSystem emitter in emitters2 ) {
			if ( isOn )
				emitter.Play();
			else
				emitter.Stop();
		}
		
		// If a shot is already counting, this run only updates the particles. The first run's loop
		// then ends once isOn is cleared.
		if ( currentTime > 0f )
			yield break;
		
		if ( isOn && onSoundClip && pumpAudioSrc ) {
			GameObject onSoundObject	= new GameObject("Button On sound");
			AudioSource onSoundSource	= onSoundObject.AddComponent<AudioSource>();
			onSoundObject.transform.position	= this.transform.position;
			onSoundSource.playOnAwake= false;
			onSoundSource.clip	  = onSoundClip;
			onSoundSource.rolloffMode= AudioRolloffMode.Linear;
			onSoundSource.spatialBlend	= 1.0f;
			onSoundSource.Play();
			
			// Lets the click sound start before the pump loop.
			yield return new WaitForSeconds(0.25f);
			
			pumpAudioSrc.Play();
			Destroy(onSoundObject, onSoundSource.clip.length);
		}
		
		// Each pass blinks the texture off, then on, for one second in total.
		while ( currentTime < extractionTime && isOn && canOn ) {
			print("espresso shot: " + currentTime);
			this.GetComponent<Renderer>().materials[0].mainTexture = offButtons;
			yield return new WaitForSeconds(0.5f);
			this.GetComponent<Renderer>().materials[0].mainTexture = onButtons;
			yield return new WaitForSeconds(0.5f);
			currentTime ++;
		}
		
		// Resetting here lets the next touch start a fresh count instead of exiting early at the
		// currentTime check.
		currentTime = 0f;
		isOn = false;
		
		ParticleSystem[] emitters3 = activePortafilter.GetComponentsInChildren<ParticleSystem>();
		foreach ( ParticleSystem emitter in emitters3 ) {
			emitter.Stop();
		}
		
		if ( pumpAudioSrc )
			pumpAudioSrc.Pause();
		
		if ( !isOn && offSoundClip && pumpAudioSrc ) {
			GameObject offSoundObject	= new GameObject("Button Off sound");
			AudioSource offSoundSource	= offSoundObject.AddComponent<AudioSource>();
			offSoundObject.transform.position	= this.transform.position;
			offSoundSource.playOnAwake= false;
			offSoundSource.rolloffMode= AudioRolloffMode.Linear;
			offSoundSource.spatialBlend	= 1.0f;
			offSoundSource.clip	  = offSoundClip;
			offSoundSource.Play();
			
			Destroy(offSoundObject, offSoundSource.clip.length);
		}
		
		// After a disassembly, the other buttons stay locked.
		if ( !disassembled )
			foreach ( GameObject otherButton in otherButtons )
				otherButton.SendMessage("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
	}
}
