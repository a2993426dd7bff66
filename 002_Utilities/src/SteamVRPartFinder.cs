/*
 * Runs a handheld scanner that, while on, marks nearby parts that are not yet disassembled as
 * fading dots on a screen. OnGrab and OnUnGrab press powerButton so that it is on while held and
 * off after release. OnLinkedTouch sets isOn, and any non-default disassemble state shuts the
 * scanner off for good through canOn. Update rescans every refreshRate seconds of real time and
 * places dots from a pool built in Start. Between scans it fades the alpha of the active dots from
 * 1 toward 0.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("SteamVR/SteamVRPartFinder")]
[RequireComponent(typeof(SteamVRTool))]
public class SteamVRPartFinder : MonoBehaviour
{
    public bool canOn = true;
    public GameObject screen;
    public float refreshRate = 1;
    public float range;
    public float scanAngle = 60;
    public float screenScaleFactor;
    public GameObject dotPrefab;
    public bool isOn = false;
    public int maxDots;
    public AudioSource scanSound;
    public AudioSource beepSound;
    public ButtonSwitch powerButton;

    private List<GameObject> dots;
    private float lastUpdateTime;
       
    // Use this for initialization
    void Start ()
    {
        // The pool is created once with maxDots copies, each parented like the prefab, so no more
        // than maxDots parts can be shown in one scan.
        dots = new List<GameObject>();

        for (int i = 0; i < maxDots; i++)
        {
            dots.Add(Instantiate(dotPrefab, dotPrefab.transform.parent));
        }
    }

    public void OnLinkedTouch(bool turnon)
    {
        // Dots are hidden only on a real on-to-off change; once off, Update returns early and
        // would leave any lit dots showing.
        if (isOn == true && turnon == false)
            DisableDots();

        isOn = turnon;
    }

    public void OnGrab()
    {
        // turn on
        if (!powerButton.isOn)
        {
            powerButton.OnTouch();
        }
    }

    public void OnUnGrab()
    {
        if (powerButton.isOn)
        {
            powerButton.OnTouch();
        }
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // Any state other than the default disables the scanner, and nothing in this class sets
        // canOn back to true.
        if (distate != default(DisassembleState))
        {
            OnLinkedTouch(false);
            canOn = false;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (!isOn || !canOn)
            return;

		// Real time ignores time scale. lastUpdateTime starts at 0, so the first scan happens on
		// the first Update after refreshRate seconds have passed since startup.
		if(Time.realtimeSinceStartup - lastUpdateTime > refreshRate)
        {
            // reset dots
            DisableDots();

            GameObject dot;
            bool foundDisassemble = false;

            Disassemble[] disassembleObjs = FindObjectsOfType<Disassemble>();

            foreach(Disassemble d in disassembleObjs)
            {
                // Parts that are optional, marked doNotCount, or already disassembled are never
                // marked.
                if(d && !d.isOptional && !d.doNotCount && !d.GetDisassembled())
                {
                    if (!CheckIsWithinScanArea(d.transform))
                        continue;
                    // get a dot
                    dot = FindDot();

                    // When the pool is used up, the remaining parts are left unmarked for this
                    // scan.
                    if (!dot)
                        break;

                    // set position
                    Vector3 screenPos = CalculateScreenDotPosition(d.transform);
                    // Only x and z come from the projection; the dot keeps its own local height on
                    // the screen.
                    dot.transform.localPosition = new Vector3(screenPos.x, dot.transform.localPosition.y, screenPos.z);

                    dot.SetActive(true);
                    foundDisassemble = true;
                }
            }

            lastUpdateTime = Time.realtimeSinceStartup;

            // Example: if a part was found but the beep is still playing, the else branch runs and
            // the scan sound plays instead.
            if(foundDisassemble && beepSound && !beepSound.isPlaying)
            {
                beepSound.Play();
            }
            else if(scanSound && !scanSound.isPlaying)
            {
                scanSound.Play();
            }
        }

        // Example: with refreshRate 1, a dot 0.25 s after a scan has alpha 0.75; just before the
        // next scan it nears 0.
        float dotFade = 1 - (Time.realtimeSinceStartup - lastUpdateTime) / refreshRate;
        foreach (GameObject d in dots)
        {
            if (d.activeSelf)
            {
                Color col = d.GetComponent<Renderer>().material.GetColor("_TintColor");
                // Only the alpha of _TintColor changes; the dot's tint colour is kept.
                d.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(col.r, col.g, col.b, dotFade));
            }
        }
    }

    bool CheckIsWithinScanArea(Transform part)
    {
        // The test is a cone around the screen's forward axis: scanAngle 60 accepts parts within
        // 30 degrees. Distance is not checked here; far parts are pinned to the screen edge by
        // CalculateScreenDotPosition.
        if(Vector3.Angle(part.position - screen.transform.position, screen.transform.TransformDirection(Vector3.forward)) < scanAngle/2)
        {
            return true;
        }

        return false;
    }

    GameObject FindDot()
    {
        GameObject dot = null;

        // find disabled object to scale up and use
        foreach (GameObject d in dots)
        {
            // Returns the first inactive dot, or null when every dot is in use.
            if(!d.activeSelf)
            {
                dot = d;
                break;
            }
        }

        return dot;
    }

    void DisableDots()
    {
        foreach (GameObject d in dots)
        {
            d.SetActive(false);
        }
    }

    Vector3 CalculateScreenDotPosition(Transform part)
    {
        // project point onto plane
        Vector3 projectedVector = Vector3.ProjectOnPlane(part.position - screen.transform.position, Vector3.up);
        // The offset is flattened onto the world horizontal plane and then turned into the
        // screen's local space, including its scale.
        Vector3 localProjectedDir = screen.transform.InverseTransformVector(projectedVector);

        // The distance is clamped to range; for example, with range 5 a part 8 local units away is
        // drawn at length 5 in the same direction, times screenScaleFactor.
        float totalDist = localProjectedDir.magnitude > range ? range : localProjectedDir.magnitude;

        // transform to screen coordinates
        Vector3 point = totalDist * localProjectedDir.normalized;

        // scale up to normal
        return screenScaleFactor * point;
    }
}
