/*
 * Fires a linked crash when this object touches one of the onCollisionWith objects. Any parts in
 * disassembleThese that are still assembled are taken apart and sent OnExplode with a temporary
 * Bomb, a positional crash sound plays, listeners receive OnLinkedCrash, and the objects in
 * enableThese are switched on. Contact arrives through physics callbacks or, when neither side has
 * a Rigidbody, through a bounds test run each physics step. A mannequin that is not grabbed is
 * disassembled on any contact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinkedCrash : MonoBehaviour {

    public AudioClip crashSound;
    public GameObject[] onCollisionWith = new GameObject[0];
    public GameObject[] disassembleThese = new GameObject[0];
	public GameObject[] enableThese = new GameObject[0];
	public GameObject[] listeners = new GameObject[0];

    /// <summary>
    /// With no Rigidbody on either side, Unity raises no collision or trigger events, so the
    /// world-space collider bounds are tested each physics step instead. Both objects need a
    /// Collider. The test keeps matching while the bounds overlap, so OnTriggerEnter can run on
    /// many consecutive steps.
    /// </summary>
    private void FixedUpdate()
    {
        if (GetComponent<Rigidbody>() == null)
        {
            foreach(GameObject obj in onCollisionWith)
            {
                if (obj && obj.GetComponent<Rigidbody>() == null)
                {
                    if (GetComponent<Collider>().bounds.Intersects(obj.GetComponent<Collider>().bounds))
                    {
                        OnTriggerEnter(obj.GetComponent<Collider>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collision events are routed into the same handling as triggers.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {
        OnTriggerEnter(coll.collider);
    }

    public void OnTriggerEnter (Collider other)
    {
        // The list is rebuilt on each call and collects only the parts found Assembled at this
        // moment.
        List<Disassemble> diss = new List<Disassemble>();
        MannequinCrashTest mannequin = other.gameObject.GetComponentInParent<MannequinCrashTest>();
        if (mannequin && !mannequin.IsGrabbed())
        {
            mannequin.gameObject.SendMessage("OnDisassemble", SendMessageOptions.DontRequireReceiver);
            mannequin.gameObject.SendMessage("OnDisassemble", SendMessageOptions.DontRequireReceiver);
            // Plays the mannequin's collision sound, passing this object and the fixed value 10.
            CollisionSound snd = mannequin.gameObject.GetComponent<CollisionSound>();
            if (snd)
            {
                snd.PerformCollision(gameObject, 10f);
            }
        }
        // Only the first matching entry is handled, because of the break below.
        foreach (GameObject obj in onCollisionWith)
        {
            if (other.gameObject == obj)
            {
                // anyAssembled is true only while at least one listed part is still Assembled. Sound and
                // listener messages therefore stop once everything is apart, while enableThese
                // still runs on every hit.
                bool anyAssembled = false;
                foreach (GameObject itm in disassembleThese)
                {
                    if (itm == null)
                        continue;
                    Disassemble itmDis = itm.GetComponent<Disassemble>();
                    if (itmDis && itmDis.GetDisassembleState() == DisassembleState.Assembled)
                    {
                        anyAssembled = true;
                        diss.Add(itmDis);
                    }
                }
                if (anyAssembled)
                {
                    StartCoroutine(DoLinkedCrash(diss));
                    // Crash sound to indicate crash effect.
                    if (crashSound)
                    {
                        // A temporary GameObject carries a fully 3D, linearly attenuated
                        // AudioSource at this object's position and is destroyed once the clip's
                        // length has elapsed.
                        GameObject go = new GameObject("Crash sound");
                        AudioSource source = go.AddComponent<AudioSource>();
                        go.transform.position = transform.position;
                        source.playOnAwake = false;
                        source.rolloffMode = AudioRolloffMode.Linear;
                        source.clip = crashSound;
                        source.spatialBlend = 1f;
                        source.Play();
                        Destroy(go, source.clip.length);
                    }

                    foreach (GameObject listener in listeners)
                    {
                        if (listener)
                        {
                            listener.SendMessage("OnLinkedCrash", obj, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                foreach (GameObject itm in enableThese)
                {
                    if (itm)
                    {
                        itm.SetActive(true);
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// The coroutine yields only at its end, so all of its work happens in the frame it starts. For
    /// each part, a throwaway Bomb with usedBomb false is created, sent to the part in OnExplode
    /// and destroyed in the same iteration.
    /// </summary>
    IEnumerator DoLinkedCrash(List<Disassemble> disassembles)
    {
        foreach (Disassemble dissemble in disassembles)
        {
            if (dissemble)
            {
                dissemble.OnDisassemble();
                dissemble.OnDisassemble();
            }
			GameObject go = new GameObject ("LinkedCrash Dummy");
			Bomb bm = go.AddComponent<Bomb> ();
			bm.usedBomb = false;
			// Somehow dissemble could be null after above set
			if ( dissemble) {
				dissemble.gameObject.SendMessage ("OnExplode", bm, SendMessageOptions.DontRequireReceiver);
			}
			Destroy (go);
        }
        yield break;
    }
}
