/*
 * Makes a tool that, when released, sticks to the surface under the centre of the main camera's
 * view instead of dropping. Start on the real tool clones it into a ghost child that is stripped
 * down to meshes and tinted with ghostShader. Each frame the ghost follows the same raycast to
 * preview where the tool will land. OnUnGrab reuses DoHitRaycast: on a hit it aligns the tool to
 * the surface and parents it to the target, removing its joints and bodies unless the target is on
 * layer 2. With no hit it falls back to free physics. Either way it tells the hand to drop its
 * joint and destroys the ghost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("SteamVR/SteamVRStickyTool")]
public class SteamVRStickyTool : SteamVRTool {

    private bool isGrabbing = false;
    public float stickyOffset = 0;
    public AudioClip stickySound;
    public GameObject stickyReticle;

    private bool isGhost = false;
    private GameObject ghost;
    public Shader ghostShader;
    public Color ghostColor;

    // Use this for initialization
    void Start () {
        // The clone runs Start too, but InitGhost marks it as a ghost in the same call that
        // creates it, so it never clones itself.
        if (!isGhost)
        {
            InitGhost();
        }
    }
	
	// Update is called once per frame
	void Update () {
		// Only the ghost moves itself; on the real tool Update does nothing.
		if(isGhost)
        {
            RaycastHit hit = DoHitRaycast();
            if (hit.collider)
            {
                // The offset along the normal scales with world y scale; stickyOffset 0.1 on an
                // object of scale 2 sits 0.2 units above the hit point.
                transform.position = hit.point + transform.lossyScale.y * stickyOffset * hit.normal;
                // The rotation is worked out in the parent's space so that the ghost's local up
                // matches the surface normal.
                transform.localRotation = Quaternion.FromToRotation(Vector3.up, transform.parent.InverseTransformDirection(hit.normal));
            }
            else
            {
                // With no hit, the ghost is parked 1000 units back along the parent's forward
                // axis, out of view.
                transform.localPosition = -1000 * Vector3.forward;
            }
        }
	}

    void InitGhost()
    {
        if (ghost == null)
        {
            // The copy is parented under this tool so it moves with it, and its scale is reset to
            // one so it matches the tool's size.
            ghost = Instantiate(gameObject, transform);
            ghost.transform.localScale = Vector3.one;
            Joint[] joints = ghost.GetComponentsInChildren<Joint>();
            foreach (Joint j in joints)
            {
                Destroy(j);
            }

            Component[] components = ghost.GetComponentsInChildren<Component>();

            foreach(Component c in components)
            {
                if (!(c is MeshRenderer) && !(c is MeshFilter) && !(c is Transform) && !(c is SteamVRTool) && !(c is SteamVRMouseOrbit))
                    Destroy(c);

                if (c is Renderer)
                {
                    Renderer r = c as Renderer;
                    // Reading materials gives this renderer its own copies, so tinting the ghost
                    // leaves the real tool's shared materials unchanged.
                    foreach (Material m in r.materials)
                    {
                        m.shader = ghostShader;
                        m.color = ghostColor;
                        m.mainTexture = null;
                    }
                }
            }

            ghost.GetComponent<SteamVRStickyTool>().isGhost = true;
        }
    }

    public override void OnUnGrab(GameObject parentObj)
    {
        // Acts only if the tool is still a child of the releasing hand; any other release call
        // does nothing.
        if (transform.parent == parentObj.transform)
        {
            print("stick ungrab");
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                c.enabled = true;
            }

            RaycastHit hit = DoHitRaycast();
            Transform hitTarget = null;

            if (hit.collider)
            {
                hitTarget = FindHitTargetTransform(hit.collider.transform);
            }

            if (hitTarget)
            {
                // destroy tool joint
                if (hitTarget.gameObject.layer != 2)
                {
                    Joint[] allJoints = GetComponentsInChildren<Joint>();
                    foreach (Joint c in allJoints)
                    {
                        Destroy(c);
                    }

                    Rigidbody[] allRigidbodies = GetComponentsInChildren<Rigidbody>();
                    foreach (Rigidbody c in allRigidbodies)
                    {
                        if (c)
                            Destroy(c);
                    }
                }

                // FromToRotation(up, normal) times the current rotation turns the tool's up axis
                // onto the normal and keeps its heading. The offset matches the ghost preview.
                transform.SetPositionAndRotation(hit.point + transform.lossyScale.y * stickyOffset * hit.normal, Quaternion.FromToRotation(transform.up, hit.normal) * transform.rotation);

                // set parent
                transform.parent = hitTarget;

                if (stickySound)
                {
                    PlayOneShot(stickySound);
                }
            }
            else
            {
                // get rid of parent
                transform.parent = null;

                // make physical
                Rigidbody[] allRigidbodies = GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody c in allRigidbodies)
                {
                    if (c)
                    {
                        c.useGravity = true;
                        c.isKinematic = false;
                        c.constraints = RigidbodyConstraints.None;
                    }
                }
            }

            // The hand's OnDestroyFixedJoint removes its joint only if that joint holds this
            // object.
            parentObj.SendMessage("OnDestroyFixedJoint", gameObject, SendMessageOptions.DontRequireReceiver);

            if (stickyReticle)
            {
                stickyReticle.SetActive(false);
            }

            isGrabbing = false;

            Destroy(ghost);
        }
    }

    Transform FindHitTargetTransform(Transform colliderTrans)
    {
        // A ConcaveRehit collider sends the hit on to its parentObject; otherwise the collider's
        // own transform is the target.
        ConcaveRehit r = colliderTrans.GetComponent<ConcaveRehit>();

        if(r && r.parentObject)
        {
            colliderTrans = r.parentObject.transform;
        }

        return colliderTrans;
    }

    RaycastHit DoHitRaycast()
    {
        Dictionary<Collider, RaycastHit> hits = new Dictionary<Collider, RaycastHit>();

        LayerMask concaveRehitMask = LayerMask.GetMask("ConcaveRehit");
        LayerMask shatterToolMask = LayerMask.GetMask("ShatterTool");


        // Only layer 2 and the two named layers are hit; GetMask gives 0 for a layer name that
        // does not exist.
        int mask = 1 << 2 | concaveRehitMask | shatterToolMask;

        Transform raycastTransform = GetComponent<SteamVRMouseOrbit>().sphereCast;
        Transform[] raycasts = GetComponent<SteamVRMouseOrbit>().raycastOrigins;

        Ray ray;
        bool hitFound = false;

        RaycastHit bestHit = new RaycastHit();

        RaycastHit[] hitTargets;
        // Every pass casts the same ray from the centre of the main camera's view. On the second
        // pass, the nearest hit recorded in the first pass is found in the dictionary and becomes
        // bestHit. With one origin, the fallback below decides; with none, an empty hit is
        // returned.
        foreach (Transform t in raycasts)
        {
            {
                ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f));
                // Rays reach at most 100 units.
                hitTargets = Physics.RaycastAll(ray, 100, mask);
                // order by distance

                Array.Sort(hitTargets, // check distances
                   delegate (RaycastHit x, RaycastHit y)
                   {
                       // Sorted by ascending distance, so nearer hits are checked first.
                       return x.distance.CompareTo(y.distance);
                   }
                );

                // always choose best hit
                foreach (RaycastHit h in hitTargets)
                {
                    if (hits.ContainsKey(h.collider))
                    {
                        bestHit = h;
                        hitFound = true;

                        break;
                    }
                    else
                    {
                        Transform hitTargTrans = FindHitTargetTransform(h.collider.transform);

                        // don't select hit if it is a child of the object we are about to stick to
                        if (!hitTargTrans.IsChildOf(transform.parent))
                        {
                            hits[h.collider] = h;
                        }
                    }
                }
            }
        }

        if(!hitFound)
        {
            // fall back to the first recorded hit
            foreach(RaycastHit h in hits.Values)
            {
                // Takes whichever recorded hit the dictionary yields first.
                bestHit = h;
                break;
            }
        }
        // With no usable hit, collider is null, which callers check.
        return bestHit;
    }

    void PlayOneShot(AudioClip clip)
    {
        GameObject tempGO = new GameObject("Stick sound");
        tempGO.transform.position = transform.position;
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.playOnAwake = false;
        aSource.clip = clip;
        aSource.rolloffMode = AudioRolloffMode.Linear;
        aSource.spatialBlend = 1;
        aSource.Play();
        // The temporary source is fully 3D at the tool's position and is destroyed once the clip
        // has had time to finish.
        Destroy(tempGO, clip.length);
    }
}
