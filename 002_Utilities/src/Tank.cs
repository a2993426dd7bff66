/*
 * Drives a physics tank from input callbacks (arrow keys, steering wheel, turret joystick, fire
 * button), which only set private steer, acceleration and fire state; FixedUpdate reads that state
 * on each physics step. Each step it decides from the drive wheels and prerequisite parts whether
 * the tank can move and checks whether the body is upright. It then pushes and turns the
 * rigidbody, spins wheels or advances tracks, and sets the engine sound. Last, it runs the gun
 * cycle: animation, particles, sound, recoil and projectile.
 */
using UnityEngine;

[AddComponentMenu ("Objects/Tank")]
public class Tank : MonoBehaviour
{
	#region variables

	public GameObject tankBody;
	
	/// <summary>
	/// FixedUpdate calls GetDisassembleState on every entry's wheel, so each entry needs a wheel
	/// assigned.
	/// </summary>
	public TankWheel[] wheels;

	[System.Serializable]
	public class TankWheel
	{
		public Disassemble wheel;
		public Vector3 rotateDirection;
		public float radius;
		public bool isDriveWheel;
		public bool isTrack;
		/// <summary>
		/// Compared for exact equality with Vector3.left and Vector3.right; any other value makes
		/// the wheel ignore the steering factors.
		/// </summary>
		public Vector3 leftOrRight = Vector3.left;
		/// <summary>
		/// Grows on every step and is sent as a running total, not as a per-step delta.
		/// </summary>
		public float totalTrackDist; //For tracks
	}

	public float topSpeed;
	
	public bool canOn = true;
	
	public Vector3 forwardDirection; //Use Z for forwards. Can use -X or -Z too. Careful!
	
	public float accelerationMultiplier = 1.0f;
	
	public float turnRadiusMultiplier = 1.0f;
	
	public float turnSpeedMultiplier = 1.0f;
	
	public float steerMultiplier;
		
	public float dragMultiplier = 0.01f;
	
	public Disassemble[] prerequisites;
	
	private float steer;
	
	/// <summary>
	/// Holds -1, 0 or 1 from the arrow keys or the steering wheel, and drives both the turning
	/// torque and the per-side wheel reversal.
	/// </summary>
	private float tempSteer;
	
	private float acceleration;
	
	private bool isGrounded;
	
	public Vector3 carUpAxis; //If tank body is rotated, must indicate "up" face. Positive Y is up.
	
	public float recoilForce = 5.0f;
	
	public bool rotateWheels = true;
	
	private Vector3 relativeVelocity;
	
	public GameObject steering;
	
	private float forwardTime;
	
	private float backTime;
	
	public GameObject gunAnimator;
	
	public GameObject gunExplosion;
	
	public AudioClip gunSound;
	
	public AudioSource loadingSound;
	
	public AudioSource engineSound;
		
	public Disassemble[] gunPrerequisites;

	public GameObject projectilePrefab;
	
	public Disassemble turret;
		
	public Collider shackCollider;
	
	private bool isFiring;
	
	private bool fireButton;
	
	public GameObject turretColliderPlaceholder;
		
	private bool turtleAchievement;
	#endregion
	
	#region functions

	void Start ()
	{
	}
	
	/// <summary>
	/// A deltatime above zero means the key is held. On release, steering is cleared only if left
	/// is not active, so releasing right while left is held keeps tempSteer at -1.
	/// </summary>
	public void OnRightArrow (float deltatime)
	{
		if (deltatime > 0)
		{
			tempSteer = 1; //Use constant magnitude vector. Primarily for tracked vehicles.
			steering.SendMessage ("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		} else
		{
			if (tempSteer != -1)
			{
				tempSteer = 0;
				steering.SendMessage ("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnLeftArrow (float deltatime)
	{
		if (deltatime > 0)
		{
			tempSteer = -1;
			steering.SendMessage ("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		} else
		{
			if (tempSteer != 1)
			{
				tempSteer = 0;
				steering.SendMessage ("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// On release, acceleration is cleared only if back is not held (backTime == 0). forwardTime
	/// keeps the last deltatime, and FixedUpdate treats any nonzero value as driving.
	/// </summary>
	public void OnForwardArrow (float deltatime)
	{
		if (!canOn)
		{
			return;
		}
		if (deltatime > 0)
		{
			acceleration = accelerationMultiplier;
			
			if (steer == 0)
			{
				steer = 0.001f;
			}
		} else
		{
			if (backTime == 0)
			{
				acceleration = 0;
			}
		}
		
		forwardTime = deltatime;
	}
	
	public void OnBackArrow (float deltatime)
	{
		if (!canOn)
		{
			return;
		}
		if (deltatime > 0)
		{
			// Reverse uses the same magnitude as forward, with the sign flipped.
			acceleration = -accelerationMultiplier;
			steer = steerMultiplier * tempSteer;

			if (steer == 0)
			{
				steer = 0.001f;
			}
		} else
		{
			if (forwardTime == 0)
			{
				acceleration = 0;
			}
		}
		backTime = deltatime;
	}
	
	public void OnFire (float fireTime)
	{
		if (fireTime > 0)
		{
			fireButton = true;
		}
		else
		{
			fireButton = false;
		}
	}
	
	/// <summary>
	/// Turns with a magnitude under 5 are ignored, and nothing here sets tempSteer back to 0.
	/// </summary>
	public void OnSteeringRotation (float angle)
	{
		if (!canOn)
		{
			return;
		}
		if (Mathf.Abs (angle) < 5.0f)
		{
			return;
		}
		if (angle > 0)
		{
			tempSteer = 1;
		} else
		{
			tempSteer = -1;
		}
	}
	
	/// <summary>
	/// While the turret is dragged, its solid colliders are turned off and the placeholder stands
	/// in for them. OnJoystickDragStop undoes this. Both return early when there is no turret or it
	/// is disassembled.
	/// </summary>
	public void OnJoystickDragStart ()
	{
		if (!turret ||
			turret.GetDisassembled ())
		{
			return;
		}
		turretColliderPlaceholder.SetActive(true);
		
		Collider[] tempCols = turret.gameObject.GetComponentsInChildren<Collider> ();
		foreach (Collider c in tempCols)
		{
			if (!c.isTrigger)
			{
				c.enabled = false;
			}
		}
	}
	
	public void OnJoystickDragStop ()
	{
		if (!turret ||
			turret.GetDisassembled ())
		{
			return;
		}
		
		Collider[] tempCols = turret.gameObject.GetComponentsInChildren<Collider> ();
		foreach (Collider c in tempCols)
		{
			if (!c.isTrigger)
			{
				c.enabled = true;
			}
		}
		turretColliderPlaceholder.SetActive (false);
	}
	
	public void OnJoystickRotation (float angle)
	{
		if (!turret ||
			turret.GetDisassembled ())
		{
			return;
		}
		// Uses unscaled time, so turret speed does not change with Time.timeScale.
		turret.transform.Rotate (angle * Time.unscaledDeltaTime * Vector3.up, Space.World);
	}
	
	void FixedUpdate ()
	{		
		// Recomputed on every step. It is true if at least one drive wheel is assembled and then
		// forced false if any prerequisite is disassembled. An empty wheel list leaves it false.
		canOn = false;
		foreach (TankWheel tw in wheels)
		{
			if (tw.isDriveWheel)
			{
				if (tw.wheel.GetDisassembleState () == DisassembleState.Assembled)
				{
					canOn = true;
					break;
				}
			}
		}
		CollisionSound cs = tankBody.GetComponent<CollisionSound>();
		//Can't drive if one of the prerequisites is disassembled
		foreach (Disassemble pr in prerequisites)
		{
			if (pr.GetDisassembleState () == DisassembleState.Disassembled)
			{
				canOn = false;
				break;
			}
		}
		
		//Detect whether or not the tank is flipped
		if (Vector3.Dot (tankBody.transform.TransformDirection (carUpAxis), Vector3.up) > 0.25f)
		{
			isGrounded = true;
			if (cs)
			{
			  cs.enabled = false;
			}
		}
		else
		{
			isGrounded = false;
			if (cs)
			{
				cs.enabled = true;
			}
			if (!turtleAchievement)
			{
				AchievementManager.Instance.UnlockAchievement ("TURTLETANK");
				turtleAchievement = true;
			}
		}
		
		//If flipped or otherwise immobile, stop the engine sound;
		if (!canOn)
		{
	        if (engineSound && engineSound.isPlaying)
			{
				engineSound.Stop();
			}
			if (cs)
			{
				cs.enabled = true;
			}
		}
		
		if (canOn && forwardDirection != Vector3.zero)
		{
			// The rigidbody is created on first use through PrepRigidbody. If neither component
			// exists, the method returns and the gun section is skipped for that step.
			if (tankBody.GetComponent<Rigidbody> () == null)
			{
				PrepRigidbody p = tankBody.GetComponent<PrepRigidbody>();
				if (p == null)
				{
					return;
				}
				p.CreateRigidbody ();
			}
			if (isGrounded)
			{
				relativeVelocity = tankBody.transform.InverseTransformDirection (tankBody.GetComponent<Rigidbody>().velocity);
				// A local-space force; for example, accelerationMultiplier 2 with forwardDirection
				// (0,0,1) pushes 2 units along local Z.
				tankBody.GetComponent<Rigidbody>().AddRelativeForce (acceleration * forwardDirection);
				
				//Magic
				float overallTurnSpeed = (turnSpeedMultiplier * Mathf.Abs (tempSteer));
				// VelocityChange ignores mass. With tempSteer 0 the turn speed is 0, so no torque
				// is added. With turnSpeedMultiplier 1.5 and tempSteer -1, the step adds -3 of
				// angular velocity around world up.
				tankBody.GetComponent<Rigidbody>().AddTorque (Vector3.up * 2.0f*overallTurnSpeed*Mathf.Sign (tempSteer), ForceMode.VelocityChange);
				
				foreach (TankWheel tw in wheels)
				{
					if (tw.wheel.GetDisassembleState () == DisassembleState.Assembled)
					{
						//Magic
						float leftFactor = 1;
						float rightFactor = 1;
	
						// Steering left reverses the left side and steering right reverses the
						// right side, so the two sides turn opposite ways.
						if (tempSteer != 0)
						{
							if (tempSteer == -1)
							{
								leftFactor = -1;
							}
							if (tempSteer == 1)
							{
								rightFactor = -1;
							}
						}
						
						//Magic end

						if (tw.isTrack)
						{
							//compute track rotation here
							float rotationAngle = Mathf.Sign (forwardDirection.z) * (relativeVelocity.z*Time.fixedDeltaTime);
							
							
							if (tempSteer != 0 &&
								forwardTime == 0 &&
								backTime == 0)
							{
								rotationAngle = 0.1f;
							}
							if (tw.leftOrRight == Vector3.left)
							{
								rotationAngle *= leftFactor;
							}
							
							if (tw.leftOrRight == Vector3.right)
							{
								rotationAngle *= rightFactor;
							}
							
							tw.totalTrackDist += rotationAngle;
							// The total still grows on small steps, but the message is sent only
							// when the step exceeds 0.02.
							if (Mathf.Abs (rotationAngle) > 0.02f)
							{
								tw.wheel.gameObject.SendMessage ("OnLinkedRotation", tw.totalTrackDist, SendMessageOptions.DontRequireReceiver);
							}
						}
						else
						{
							// Converts the arc length to degrees, arc / radius × 57.29578. For
							// example, speed 2 at a 0.02 step over radius 0.5 gives 0.08 rad,
							// about 4.58 degrees.
							float rotationAngle = (Mathf.Sign (forwardDirection.z) * (relativeVelocity.z*Time.fixedDeltaTime))/tw.radius*57.29578f; // magic
							
							//Magic
							if (tempSteer != 0 &&
								forwardTime == 0 &&
								backTime == 0)
							{
								rotationAngle = 5.0f;
							}
							if (tw.leftOrRight == Vector3.left)
							{
								rotationAngle *= leftFactor;
							}
							
							if (tw.leftOrRight == Vector3.right)
							{
								rotationAngle *= rightFactor;
							}							
							//Magic end
							
							if (Mathf.Abs (rotationAngle) > 0.02f &&
								rotateWheels)
							{
								tw.wheel.gameObject.transform.Rotate (tw.rotateDirection, rotationAngle);
							}
						}
					}
				}
			}
			if (engineSound)
			{
				
		        if (!engineSound.isPlaying)
				{
					// The engine starts when steering, or when driving with a local forward speed
					// above 0.2.
					if ((tempSteer != 0) ||
						((forwardTime != 0 ||
						  backTime != 0) &&
						 Mathf.Abs(relativeVelocity.z) > 0.2f))
					{
					  engineSound.Play();
					}
				}
				if (isGrounded &&
				   !tankBody.GetComponent<Disassemble>().IsDragging ())
				{
				  // Pitch runs from 0.5 to 1.0: speed 4 gives 0.9, and speed 10 or more gives 1.0.
				  // It is not updated while the tank is flipped or its body is being dragged.
				  engineSound.pitch = 0.5f + Mathf.Clamp(Mathf.Abs(relativeVelocity.z)/10, 0.0f, 0.5f);
				}
			}
		}
		//Gun firing
		Animator tempGunAnim = gunAnimator.GetComponent<Animator>();
		AnimatorStateInfo tempStateInfo = tempGunAnim.GetCurrentAnimatorStateInfo(0);
		// isFiring blocks new shots until the animator reaches Idle; the animator is then disabled
		// again.
		if (isFiring &&
			tempStateInfo.IsName("Idle"))
		{
			isFiring = false;
			tempGunAnim.enabled = false;
		}
		bool prereqsDone = true;
		foreach (Disassemble pr in gunPrerequisites)
		{
			if (pr.GetDisassembleState () == DisassembleState.Disassembled)
			{
				prereqsDone = false;
				break;
			}
		}
		if (prereqsDone &&
			!isFiring &&
			fireButton)
		{
			foreach (TankWheel tw in wheels)
			{
				// Collider lookup assumes every assembled non-track wheel has a Collider.
				if (!tw.isTrack &&
					tw.wheel.GetDisassembleState() == DisassembleState.Assembled)
				{
					tw.wheel.gameObject.GetComponent<Collider>().enabled = false;
				}
			}
			
			tempGunAnim.enabled = true;
			tempGunAnim.Play ("GunBarrelFire");
			GameObject tempExp = Instantiate (gunExplosion, gunExplosion.transform.position, gunExplosion.transform.rotation);
			tempExp.SetActive(true);
			tempExp.GetComponent<ParticleSystem>().Play();
			
			PlayOneShot (gunSound, gunExplosion.transform.position);
			loadingSound.PlayDelayed (0.5f);
			// The recoil impulse acts along the gun's local forward axis at the body's center.
			tankBody.GetComponent<Rigidbody>().AddForceAtPosition (recoilForce * gunAnimator.gameObject.transform.TransformDirection (Vector3.forward), tankBody.transform.position, ForceMode.Impulse);
			isFiring = true;
			if (projectilePrefab)
			{
				GameObject tempBullet = Instantiate (projectilePrefab, projectilePrefab.transform.position, projectilePrefab.transform.rotation);
				// The copy is created without a parent, so it takes the prefab's world scale to
				// appear at the same size.
				tempBullet.transform.localScale = projectilePrefab.transform.lossyScale;
				tempBullet.SetActive (true);
				tempBullet.SendMessage ("OnLaunch");
				
				
				RaycastHit[] hits;
				// Rays are cast up to 1000 units along the projectile's heading. The loop stops at
				// the first hit on the shack, and the achievement unlocks only if the main camera
				// is inside the shack bounds.
				hits = Physics.RaycastAll(tempBullet.transform.position, tempBullet.transform.forward, 1000.0f);
				foreach (RaycastHit hit in hits)
				{
					if (hit.collider == shackCollider)
					{
						if (shackCollider.bounds.Contains (Camera.main.transform.position))
						{
							AchievementManager.Instance.UnlockAchievement ("SUICIDE");
						}
						break;
					}
				}
					
			}
		}
			
		// Missing gun parts also stop any running barrel animation.
		if (!prereqsDone)
		{
			if (tempGunAnim.enabled)
			{
				tempGunAnim.enabled = false;
			}
		}

	}
	
	/// <summary>
	/// Creates a temporary object with a fully 3D, linear-rolloff source and destroys it once the
	/// clip length has passed.
	/// </summary>
	void PlayOneShot(AudioClip clip, Vector3 position)
    {
        GameObject go = new GameObject("Tank sound");
        AudioSource source = go.AddComponent<AudioSource>();
        go.transform.position = position;
        source.playOnAwake = false;
        source.clip = clip;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.spatialBlend = 1.0f;
        source.Play();
        Object.Destroy(go, clip.length);
    }
	#endregion
}
