/*
 * Toggles an x-ray view when the glasses are worn. Wearing hides the glasses' own renderers and
 * switches opaque Standard materials across the scene to xrayShader with lower alpha; taking them
 * off reverses both. OnWear flips the state but ignores calls within 0.5 s of unscaled time from
 * the last change. Start must run first so that standardShader is available for the restore.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("SteamVR/SteamVRXRayGlasses")]
public class SteamVRXRayGlasses : MonoBehaviour {

    public float attachRange = 0.3f;
    public Vector3 attachPos;
    public bool isOn = false;

    public Shader xrayShader = null;
    private Shader standardShader;
    public bool canOn = true;

    public float xrayTransparency = 0.3f;
    public AudioClip wearSound;

    private float wearTime = 0;

    // Use this for initialization
    void Start () {
        standardShader = Shader.Find("Standard");
    }

    public void OnWear(float buttonTime)
    {
        // Example: a change at 3.0 s blocks toggling until after 3.5 s. wearTime starts at 0, so
        // the first press works once 0.5 s have passed.
        if (!isOn && Time.unscaledTime - wearTime > 0.5f)
        {
            DoWear(true);
        }
        else if (isOn && Time.unscaledTime - wearTime > 0.5f)
        {
            DoWear(false);
        }
    }

    void DoWear(bool wear)
    {
        if (wear)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = false;
            }
            // DoXRay does all its swapping before its only yield, so the change happens within
            // this call.
            StartCoroutine(DoXRay(true));
            if (wearSound)
            {
                PlayOneShot(wearSound);
            }
            isOn = true;
            wearTime = Time.unscaledTime;
        }
        else if (isOn)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = true;
            }
            StartCoroutine(DoXRay(false));
            isOn = false;
            wearTime = Time.unscaledTime;
        }
    }

    public IEnumerator DoXRay(bool xrayOn)
    {
        // Covers renderers on active objects across the whole scene, not just this object's.
        Renderer[] renderers = FindObjectsOfType<Renderer>();

        foreach (Renderer r in renderers)
        {
            // Renderers on the Ignore Raycast layer are never switched.
            if ((r) && (r.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast")))
            {
                foreach (Material m in r.materials)
                {
                    // xray
                    if (xrayOn && m.shader.name == "Standard")
                    {
                        // Only fully opaque Standard materials switch, so materials that were
                        // already transparent keep their look; for example, alpha 1 becomes
                        // xrayTransparency 0.3.
                        if (m.color.a == 1)
                        {
                            m.shader = xrayShader;
                            Color col = m.color;
                            col.a = xrayTransparency;
                            m.color = col;
                        }
                    }
                    else if (!xrayOn && m.shader == xrayShader)
                    {
                        // Any material on xrayShader goes back to Standard at full alpha.
                        m.shader = standardShader;
                        Color col = m.color;
                        col.a = 1;
                        m.color = col;
                    }
                }
            }
        }

        yield return 0;
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // Only the Disassembled state clears canOn and zeroes attachRange.
        if(distate == DisassembleState.Disassembled)
        {
            canOn = false;
            attachRange = 0;
        }
    }

    void PlayOneShot(AudioClip clip)
    {
        GameObject tempGO = new GameObject("Wear sound");
        tempGO.transform.position = transform.position;
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.playOnAwake = false;
        aSource.clip = clip;
        aSource.rolloffMode = AudioRolloffMode.Linear;
        aSource.spatialBlend = 1;
        aSource.Play();
        // The temporary source is fully 3D at the glasses' position and is destroyed once the clip
        // has had time to finish.
        Destroy(tempGO, clip.length);
    }
}
