/*
 * Simulates a cup's liquid level. While switched on by touch, FixedUpdate calls FillCup on each
 * step the cup is upright; when targetCollider is set, it also requires their bounds to overlap.
 * FillCup moves and optionally scales the liquid by fixed amounts per step, tracking volume and
 * hiding the visuals below minVolume. Whenever the cup tips past horizontal with volume left,
 * FixedUpdate spills it at once: splash effects, a one-shot sound, the liquid reset to its
 * starting transform, and volume set to zero.
 */
using UnityEngine;

[AddComponentMenu("Objects/Liquid")]
public class Liquid : MonoBehaviour 
{
	/// <summary>
	/// Starting level; FillCup adds fillRate, plus scaleRate when it is nonzero, on each step.
	/// </summary>
	public float volume = 0.485f;
	
	public Vector3 cupUpAxis = Vector3.up;
	public bool canOn = true;
	public GameObject[] liquidListeners = new GameObject[0];
	
	public GameObject liquid;
	public ParticleEmitter liquidSplash;
	public ParticleSystem liquidSplashSystem;
	public AudioClip splashSoundClip;
	public GameObject targetCollider;	
	public float maxVolume;
	public float minVolume;
	/// <summary>
	/// Movement along the liquid's own up axis per step, also added to volume; a negative value
	/// empties the cup.
	/// </summary>
	public float fillRate;
	/// <summary>
	/// Growth of the liquid's y scale per step, also added to volume.
	/// </summary>
	public float scaleRate;
	
	Vector3 oriLiquidPosition;
	Vector3 oriLiquidScale;
	bool isOn;
	
	// Use this for initialization
	protected void Start() 
	{
		if ( liquid )
		{
			// Captured so a spill can put the liquid back at its starting place and size.
			oriLiquidPosition = liquid.transform.localPosition;
			oriLiquidScale = liquid.transform.localScale;
		}
	}
	
	protected void FixedUpdate()
	{
		if( isOn )
		{
			// this checks for when the target is reached
			if( targetCollider )
			{
				// Collider bounds are world-space axis-aligned boxes, so for rotated colliders
				// this overlap test is coarse.
				if( targetCollider.GetComponent<Collider>().bounds.Intersects( GetComponent<Collider>().bounds )
					&& Vector3.Dot(transform.TransformDirection(cupUpAxis), Vector3.up) > 0f )
				{
					FillCup ();
				}
				
			}
			else if( Vector3.Dot(transform.TransformDirection(cupUpAxis), Vector3.up) > 0f ) // no target? always should fill no matter what!
			{
				FillCup ();
			}
		}
		
		// A dot with down above zero means cupUpAxis points below horizontal. Volume is zeroed
		// below, so each spill fires once until the cup refills.
		if ( liquid && volume > 0f && Vector3.Dot(transform.TransformDirection(cupUpAxis), Vector3.down) > 0f )
		{
			if( liquidSplash )
			{
				ParticleEmitter splash = (ParticleEmitter)Instantiate(liquidSplash, liquidSplash.transform.position, liquidSplash.transform.rotation);
				splash.emit = true;
				// The emitter copy is parented to the cup so it moves with it.
				splash.transform.parent = transform;
			}
			
			if( liquidSplashSystem )
			{
				ParticleSystem splash; 
				splash = (ParticleSystem)Instantiate(liquidSplashSystem, liquidSplashSystem.transform.position, liquidSplashSystem.transform.rotation);
				// The system copy stays unparented at the spill point and is activated so it plays
				// even if the template object is inactive.
				splash.gameObject.SetActive(true);	
				splash.Play();
			}
			
			// flash no water object
			foreach (UnityStandardAssets.Water.WaterTile tile in liquid.GetComponentsInChildren<UnityStandardAssets.Water.WaterTile>())
				tile.gameObject.GetComponent<Renderer>().enabled = false;

			liquid.GetComponent<Renderer>().enabled = false;
			liquid.transform.localPosition = oriLiquidPosition;
			liquid.transform.localScale = oriLiquidScale;
			volume = 0f;
			
			if( splashSoundClip )
			{
				// Temporary fully 3D source with linear rolloff, destroyed after the clip's
				// length.
				GameObject sound = new GameObject("Splash sound");
				AudioSource audioSource = sound.AddComponent<AudioSource>();
				sound.transform.position = transform.position;
				audioSource.playOnAwake = false;
				audioSource.clip = splashSoundClip;
				audioSource.rolloffMode = AudioRolloffMode.Linear;
				audioSource.spatialBlend = 1.0f; 
				audioSource.Play();					
				Destroy(sound, audioSource.clip.length);
			}
		}
	}
	
	public void OnLinkedTouch( bool onState )
	{
		if( !canOn ) return;
		// Once canOn is false, touches no longer change isOn.
		isOn = onState;
	}
	
	void FillCup()
	{
		// stop filling if liquid up to mark
		if( volume > maxVolume ) return;
		// below minVolume a filling cup fills unseen and an emptying one stops
		if( volume < minVolume )
		{
			// flash no water object
			foreach (UnityStandardAssets.Water.WaterTile tile in liquid.GetComponentsInChildren<UnityStandardAssets.Water.WaterTile>())
				tile.gameObject.GetComponent<Renderer>().enabled = false;
			if( liquid.GetComponent<Renderer>().enabled )
				liquid.GetComponent<Renderer>().enabled = false;
			if( fillRate < 0f ) return;
		}
		else
		{
			// flash liquid content
			foreach (UnityStandardAssets.Water.WaterTile tile in liquid.GetComponentsInChildren<UnityStandardAssets.Water.WaterTile>())
				tile.gameObject.GetComponent<Renderer>().enabled = true;
			if( !liquid.GetComponent<Renderer>().enabled )
				liquid.GetComponent<Renderer>().enabled = true;
		}
	
		// fill the liquid...
		liquid.transform.Translate(0, fillRate, 0);
		// For example, fillRate 0.001 and scaleRate 0.0005 raise volume by 0.0015 per step.
		volume += fillRate;
		
		if( Mathf.Abs( scaleRate ) > 0f )
		{
			liquid.transform.localScale += new Vector3(0, scaleRate, 0);
			volume += scaleRate;
		}
		
		// listeners are told once, as an emptying container's level crosses minVolume
		if( volume < minVolume && fillRate < 0f )
		{
			foreach( GameObject go in liquidListeners )
			{
				// DontRequireReceiver lets listeners without an OnLinkedDisassemble handler be
				// skipped without error.
				go.SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
