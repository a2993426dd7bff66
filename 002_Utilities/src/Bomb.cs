using UnityEngine;
using System.Collections;

// Explosion
[System.Serializable]
public class BombExplosion
{
    /// <summary>
    /// Seconds between spawning this explosion and activating it.
    /// </summary>
    public float delay;
    public GameObject explosion;
}

[AddComponentMenu("Objects/Bomb")]
public class Bomb : MonoBehaviour
{   
    // Radius
    public float radius = 5.0f;
    
    // Power
    public float power = 10.0f;
    /// <summary>
    /// Used only as a switch here; the actual time scale comes from the GameManager.
    /// </summary>
    public float slowMotion = 0.05f;

    // Height
    public Vector3 explosionPos;
    
    // Adjustment
    public float under = 2f;
    
    // Size
    public Vector3 explosionScale = Vector3.one;
    
    // Multiple explosion prefab applied along with BOMB in one object
    public BombExplosion[] bombExplosions;
    public float emitterDestroyDelay;
    public float bombDelay;

    // Height offset with ground
    public float explosionGroundOffset;
    
    // Bomb audio
    public AudioClip bombSoundClip;

    // Bomb manual trigger
    public bool bombTrigger;

    // Object-destruction timer
    public bool syncExplosion;

    // Destroyed Bomb Stat
    public bool bombAchievementStat;

    // Stop bomb spawn while exploding
    private bool isExploding;

    // Used Bomb
    public bool usedBomb = true;
    
    // Parameters of collider that will be exploded
    private Collider[] explodingObjects;

    // Scale power with object size
    void Start()
    {
        // Scaled once by the world x scale, so a bomb scaled by 2 has power 20 by default.
        power *= transform.lossyScale.x;
    }
    
    // Explosion collection
    public void OnExplode(Bomb bomb)
    {
        if (!isExploding && bomb != this)
        {
            // Chain reaction: a bomb caught by another bomb's sphere detonates at once, and the
            // check against this skips the bomb's own message.
            bombDelay = 0;
            StartCoroutine(OnBomb());
        }
    }

    // Explosion from target collider
    public IEnumerator OnBomb()
    {
        // Stop double detonation or accidental triggering
        if (isExploding)
        {
            yield break;
        }
        
        Bomb cleanupBomb = null;
        // Set before the first yield, so calls arriving during the delay stop at the check above.
        isExploding = true;
        
        // retarding bomb
        if (bombDelay > 0)
        {
            // Adds up to 10 percent random jitter; a delay of 2 waits between 1.8 and 2.2 seconds.
            yield return new WaitForSeconds(bombDelay + 0.1f * bombDelay * Random.Range(-1f, 1f));
        }
        
        // force stop bomb
        if (bombTrigger)
        {
            // Manual bombs stop here, ready to go off later; Update clears bombTrigger before
            // starting this coroutine, so the middle mouse path gets through.
            isExploding = false;
            yield break;
        }

        // Get oversphere prefab collider position
        explodingObjects = Physics.OverlapSphere(transform.TransformPoint(explosionPos), radius);
		
		// Slow motion timer controller
        if (slowMotion > 0)
        {
            // The time scale is only ever lowered here, so overlapping bombs keep the slowest
            // value.
            float usedSlow = GameManager.GetInstance().GetSlowMotion();
            if(usedSlow < Time.timeScale)
            {
                Time.timeScale = usedSlow;
            }
        }
        
        // particle or object destruction timer setup
        if (emitterDestroyDelay > 0)
		{
			cleanupBomb = new GameObject("BombCleanup").AddComponent<Bomb>();
			cleanupBomb.Invoke("OnEmitterDestroy", emitterDestroyDelay);
		}
		
		// Explosion scale and position
        GameObject bombExplosionClone = null;
        foreach (BombExplosion bombExplosion in bombExplosions)
        {
            // Each explosion spawns at explosionPos in world space, scaled by the bomb's world
            // scale times explosionScale; (2,2,2) times (1,0.5,1) gives (2,1,2).
            bombExplosionClone = Instantiate(bombExplosion.explosion, transform.TransformPoint(explosionPos), bombExplosion.explosion.transform.localRotation);
            if (cleanupBomb) bombExplosionClone.transform.SetParent(cleanupBomb.transform);
            bombExplosionClone.transform.localScale = Vector3.Scale(transform.lossyScale, explosionScale);
            if (bombExplosion.delay > 0)
            {
                GameObject go = new GameObject("Bomb Explosion delay");
                Bomb bomb = go.AddComponent<Bomb>();
                // The delay runs on a new object because this bomb destroys itself at the end of
                // this coroutine, which would stop any coroutine it hosts.
                bomb.StartCoroutine(StartExplosion(bombExplosionClone, bombExplosion.delay));
            }
            else
            {
                bombExplosionClone.SetActive(true);
            }
        }
        
        // Audio controller
        if (bombSoundClip)
        {
            GameObject go = new GameObject("Bomb sound");
            AudioSource audiosrc = (AudioSource) go.AddComponent(typeof(AudioSource));
            go.transform.position = transform.position;
            audiosrc.playOnAwake = false;
            audiosrc.clip = bombSoundClip;
            audiosrc.rolloffMode = AudioRolloffMode.Linear;
            // Priority 0 is the highest in Unity, so the blast is the last sound to be culled.
            audiosrc.priority = 0;
            audiosrc.spatialBlend = 1f; // force 3D sound
            audiosrc.Play();
            Destroy(go, audiosrc.clip.length);
        }

        // Detach the bomb from its parent
        gameObject.transform.parent = null;

        // Disable the bomb renderers (so GameObjects are no longer visible)
        foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>())
	    {
            // Only the renderers are hidden; the object stays until the forces below have been
            // sent.
            childRenderer.enabled = false;
	    }

        // Apply explosion forces and damage as necessary an Object
        float startTime = Time.realtimeSinceStartup;
        // The last spawned explosion drives the sync; bombExplosions must not be empty, and with
        // syncExplosion that explosion needs a ParticleSystem.
        ParticleSystem bombExplosionSystem = bombExplosionClone.GetComponent<ParticleSystem>();
        int synct = 0;
        foreach (Collider explodingObject in explodingObjects)
        {
            // Ignore destroyed object collider
            if (!explodingObject)
            {
                // Explosive object when obejct is destroyed
                if (syncExplosion)
                {
                    // Advances the particles in equal steps over the hit list; with a duration of
                    // 2 and 4 colliders these are 0, 0.5, 1 and 1.5.
                    bombExplosionSystem.Simulate(bombExplosionSystem.main.duration * synct / explodingObjects.Length);
                    synct++;
                }

                // Colliders destroyed since the overlap test get no messages but still advance the
                // sync step.
                continue;
            }
            
            // Calls OnPreExplode in LinkedExplode script if found
            Transform hitTargetTrans = FindHitTargetTransform(explodingObject.GetComponent<Collider>().transform);
            if (hitTargetTrans)
            {
                // Targets first get the whole hit list, then the bomb itself, which lets other
                // bombs in range chain through OnExplode.
                hitTargetTrans.gameObject.SendMessage("OnPreExplode", explodingObjects, SendMessageOptions.DontRequireReceiver);
				hitTargetTrans.gameObject.SendMessage("OnExplode", this, SendMessageOptions.DontRequireReceiver);
            }

            // Explosion process synchronizer
            if (syncExplosion)
            {
                bombExplosionSystem.Simulate(bombExplosionSystem.main.duration * synct / explodingObjects.Length);
                synct++;
            }
        }
        float endTime = Time.realtimeSinceStartup;
        print("Total explosion " + 1000 * (endTime - startTime) + " ms");

        // Destroy the bomb
        Destroy(gameObject);

        // used bomb achivement stat add
        if (bombAchievementStat)
        {
            // Still runs after the Destroy call above, since Unity destroys the object only at the
            // end of the frame.
            AchievementManager.Instance.IncrementStat("bomb", 1);
        }
    }

    // Particle or Object destruction
    public void OnEmitterDestroy()
    {
        Destroy(gameObject);
    }

    // Finds the transform that receives the explosion for a hit collider
    public static Transform FindHitTargetTransform(Transform colliderTrans)
    {
        // GetComponentInParent also searches the collider's own object.
        Disassemble dis = colliderTrans.GetComponentInParent<Disassemble>();
        LinkedExplode linkedExplode = colliderTrans.GetComponent<LinkedExplode>();
        Transform transToDestroy = colliderTrans;
        
        if (dis)
        {
            transToDestroy = dis.transform;
        }
        // A LinkedExplode on the collider itself overrides the Disassemble parent, so only that
        // collider's object is targeted.
        if (linkedExplode)
        {
            // Maintain the colliders that make up the linkedExplode connection when LinkedExplosion is at transToDestroy
            transToDestroy = colliderTrans;
        }

        // Fall back to the parent object
        if (!dis && !linkedExplode)
        {
            // A root collider has no parent, which yields null; the caller checks for it.
            transToDestroy = colliderTrans.parent;
        }

        return transToDestroy;
    }

	// Called once per frame
	protected void Update()
	{
        // Bomb manual control
        if(bombTrigger && Input.GetMouseButton(2))
        {
            // Cleared before starting, so the check in OnBomb passes and further presses are
            // ignored.
            bombTrigger = false;
            StartCoroutine(OnBomb());
        }
	}
    
    // Bomb height determination on ground
    Vector3 GetGroundOffset(GameObject bombExplosion)
    {
        RaycastHit raycast;
        float groundPos = Mathf.Infinity;
        // Mask 4 selects only layer 2.
        if (Physics.Raycast(transform.position, -Vector3.up, out raycast, Mathf.Infinity, 4))
        {
            groundPos = raycast.distance;
        }
        // When the ground is closer than the offset, the explosion is lifted by the difference;
        // offset 1.5 with ground at 0.5 gives 1.0.
        if (groundPos < explosionGroundOffset)
        {
            groundPos = explosionGroundOffset - groundPos;
        }
        else
        {
            groundPos = 0;
        }
        return (Vector3.Distance(bombExplosion.transform.position, transform.position) + groundPos) * Vector3.up;
    }
    
    // Bomb GameObject explosion after delay
    private static IEnumerator StartExplosion(GameObject bombGo, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        bombGo.SetActive(true);
    }
}
