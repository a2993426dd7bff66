/*
 * Simulates a microwave oven panel. Button handlers change a shared cook time, power, weight or
 * auto-menu selection, record buttonTime and store a buttonMsg. FixedUpdate counts the time down
 * while the state is ON and chooses what the LCD shows. Starting and pausing switch linked
 * objects, and any ToasterBread inside tracked food, through OnLinkedTouch; food is tracked
 * through OnFoodEnter and OnFoodExit. Once OnLinkedDisassemble runs, canOn is false and every
 * handler, FixedUpdate included, returns at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Objects/Microwave")]
public class Microwave : MonoBehaviour
{
    /// <summary>
    /// Objects sent OnLinkedTouch true on start and false on pause or disassembly; null entries are
    /// skipped.
    /// </summary>
    public GameObject[] microwaveListeners;
    public TextMesh lcdDisplay;
    public AudioClip beepShort;

    /// <summary>
    /// Objects currently inside the cavity, kept without duplicates by OnFoodEnter; destroyed
    /// entries are skipped when notified.
    /// </summary>
    private List<GameObject> foods = new List<GameObject>();
    /// <summary>
    /// Remaining cook time in seconds, kept below 3600 by the time buttons.
    /// </summary>
    private float microwaveTime;
    /// <summary>
    /// Time.time of the last settings button press; FixedUpdate shows buttonMsg for 2 seconds after
    /// it.
    /// </summary>
    private float buttonTime;
    private string buttonMsg;
    private float microwaveWeight;
    /// <summary>
    /// Start of the current colon-blink cycle of the clock display.
    /// </summary>
    private float tickTime;

    // the microwave states
    private string state = "STOP"; // STOP-PAUSE-ON
    private string microwavePower = "HIGH"; // HIGH-MED-LOW
    /// <summary>
    /// Auto program number, 1 to 9, used as the autoMenu row plus one.
    /// </summary>
    private int microwaveAuto = 1;
    /// <summary>
    /// Column into autoMenu; it starts at 3, so the first OnServingButton press wraps it to 0.
    /// </summary>
    private int microwaveAutoServing = 3;
    private bool clockOn = true;
    private bool canOn = true;
    private bool doorClosed = true;

    // define automatic menu
    private string[,] autoMenu = new string[9, 4] {
        { "200 g", "400 g", "600 g", "800 g" }, //P1 Pizza
        { "50 g", "100 g", "150 g",  String.Empty }, //P2 Riso
        { "1 SERV", "2 SERV", String.Empty, String.Empty }, 
        { "4-6 SERV", "1-3 SERV", String.Empty, String.Empty }, //P3 Patate
        { "120 g", "180 g", "250 g", "370 g" }, //P4 Carne
        { "200 g", "400 g", "600 g", String.Empty }, //P5 Pesce
        { "100 g", "200 g", "300 g", String.Empty }, //P6 Pasta
        { "100 g", "200 g", "300 g", "400 g" }, //P7 Pollo
        { "200 g", "400 g", "600 g", "800 g" }  //P8 Termopieta
    };

    // Start is called before the first frame update
    void Start()
    {
    }



    void FixedUpdate()
    {
        if (!canOn) return;

        // OFF, PAUSE and STOP leave the time unchanged; only ON counts down.
        switch (state)
        {
            case "OFF":
                lcdDisplay.text = String.Empty;
                break;
            case "PAUSE":
                break;
            case "STOP":
                break;
            case "ON":
                // running microwave
                this.microwaveTime -= Time.fixedDeltaTime;
                if (this.microwaveTime <= 0f)
                {
                    this.microwaveTime = 0f;

                    // call this first
                    OnStopButton();
                    state = "STOP";



                    // play finish beep 5x
                    GetComponent<AudioSource>().Play();
                    Invoke("PlayFinishBeep", 1.0f);
                    Invoke("PlayFinishBeep", 2.0f);
                    Invoke("PlayFinishBeep", 3.0f);
                    Invoke("PlayFinishBeep", 4.0f);
                }
                break;
        }

        // Priority: a recent button message, then the clock, then the countdown as MM:SS.
        if (Time.time - this.buttonTime < 2.0f)
        {
            lcdDisplay.text = buttonMsg;
        }
        else if (this.clockOn)
        {
            DateTime localTime = System.DateTime.Now;
            // The colon shows for the first half second of each cycle; the cycle restarts once
            // more than a second has passed, so it blinks about once per second.
            bool blink = (Time.time - this.tickTime) < 0.5f;
            // The char concatenation yields the format "HH:mm" or "HH mm".
            lcdDisplay.text =  localTime.ToString("HH" + (blink ? ':' : ' ') + "mm");
            if ((Time.time - tickTime) > 1.0f) tickTime = Time.time;
        }
        else UpdateMicrowaveTimeDisplay();
    }

    private void PlayFinishBeep()
    {
        if (!canOn) return;

        GetComponent<AudioSource>().Play();
    }

    public void On10MinButton()
    {
        if (!canOn) return;

        this.buttonTime = Time.time;
        // Wraps modulo one hour: 55:00 plus ten minutes gives 3900 s, which becomes 300 s, shown
        // as 05:00.
        this.microwaveTime += 10f * 60f;
        if (this.microwaveTime >= 60f * 60f) this.microwaveTime %= 60f * 60f;
        // Also writes the LCD immediately; the returned text then stays on screen for two seconds
        // through buttonMsg.
        buttonMsg = UpdateMicrowaveTimeDisplay();
        PlayOneShot(beepShort);
    }

    public void On1MinButton()
    {
        if (!canOn) return;

        this.buttonTime = Time.time;
        this.microwaveTime += 1f * 60f;
        if (this.microwaveTime >= 60f * 60f) this.microwaveTime %= 60f * 60f;
        buttonMsg = UpdateMicrowaveTimeDisplay();
        PlayOneShot(beepShort);
    }

    public void On10SecButton()
    {
        if (!canOn) return;

        this.buttonTime = Time.time;
        this.microwaveTime += 10.0f;
        if (this.microwaveTime >= 60f * 60f) this.microwaveTime %= 60f * 60f;
        buttonMsg = UpdateMicrowaveTimeDisplay();
        PlayOneShot(beepShort);
    }

    public void OnStartButton()
    {
        // An open door or a disassembled oven ignores start. With zero time set, the next
        // FixedUpdate step finds it at or below zero and finishes at once with the five beeps.
        if (!canOn || !doorClosed) return;

		if (state == "STOP" || state == "PAUSE")
		{
			// Turning the clock off makes FixedUpdate show the countdown once the button message
			// expires.
			this.clockOn = false;
			state = "ON";
            foreach (GameObject go in microwaveListeners)
            {
                if (go) go.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
            }
            foreach (GameObject food in foods)
            {
                if (food)
                {
                    ToasterBread[] toasts = food.GetComponentsInChildren<ToasterBread>();
                    foreach (ToasterBread toast in toasts) toast.OnLinkedTouch(true);
                }
            }
			PlayOneShot(beepShort);
        }
    }
    public void OnStopButton()
    {
        if (!canOn) return;

        // Stop while paused cancels: the time is cleared and the AudioSource plays. While stopped
        // it only clears; while running it pauses and keeps the remaining time.
        if (state == "PAUSE")
        {
            state = "STOP";
            this.microwaveTime = 0;
            GetComponent<AudioSource>().Play();
        }
        else if (state == "STOP")
        {
            this.microwaveTime = 0;
        }
        else if (state == "ON")
        {
            state = "PAUSE";
            foreach (GameObject go in microwaveListeners)
            {
                if (go) go.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
            }
            foreach (GameObject food in foods)
            {
                if (food)
                {
                    ToasterBread[] toasts = food.GetComponentsInChildren<ToasterBread>();
                    foreach (ToasterBread toast in toasts) toast.OnLinkedTouch(false);
                }
            }
        }
        // The short beep plays in every state, including from the FixedUpdate finish path.
        PlayOneShot(beepShort);
    }

    public void OnPowerButton()
    {
        if (!canOn) return;

        this.buttonTime = Time.time;
        // Cycles HIGH, LOW, MED, then back to HIGH; the result is only shown as the button
        // message.
        if (microwavePower == "HIGH") microwavePower = "LOW";
        else if (microwavePower == "MED") microwavePower = "HIGH";
        else if (microwavePower == "LOW") microwavePower = "MED";
        buttonMsg = microwavePower;
        PlayOneShot(beepShort);
    }

    public void On1kgButton()
    {
        if (!canOn) return;

        this.buttonTime = Time.time;
        this.microwaveWeight += 1f;
        // Wraps modulo 5 kg: 4.5 plus 1 gives 5.5, stored as 0.5.
        if (this.microwaveWeight >= (5f)) this.microwaveWeight %= 5f;
        buttonMsg = string.Format("{0:F1} kg", microwaveWeight);
        PlayOneShot(beepShort);

    }

    public void On01kgButton()
    {
        if (!canOn) return;

        buttonTime = Time.time;
        this.microwaveWeight += 0.1f;
        if (this.microwaveWeight >= (5f)) this.microwaveWeight %= 5f;
        buttonMsg = string.Format("{0:F1} kg", microwaveWeight);
        PlayOneShot(beepShort);
    }

    public void OnAuto1Button()
    {
        if (!canOn) return;

        buttonTime = Time.time;
        this.microwaveAuto = 1;
        buttonMsg = this.microwaveAuto.ToString();
        PlayOneShot(beepShort);
    }

    public void OnAuto24Button()
    {
        if (!canOn) return;

        buttonTime = Time.time;
        // Cycles 2, 3, 4, then 2; any other value, such as 1 or 7, jumps to 2.
        if (this.microwaveAuto >= 2 && this.microwaveAuto < 4) this.microwaveAuto++;
        else this.microwaveAuto = 2;
        buttonMsg = this.microwaveAuto.ToString();
        PlayOneShot(this.beepShort);
    }

    public void OnAuto59Button()
    {
        if (!canOn) return;

        buttonTime = Time.time;
        // Cycles 5 through 9, then 5; any value outside that range jumps to 5.
        if (this.microwaveAuto >= 5 && this.microwaveAuto < 9) this.microwaveAuto++;
        else this.microwaveAuto = 5;
        buttonMsg = this.microwaveAuto.ToString();
        PlayOneShot(beepShort);
    }

    public void OnServingButton()
    {
        if (!canOn) return;

        buttonTime = Time.time;
        if (this.microwaveAutoServing >= 0 && this.microwaveAutoServing < 3) this.microwaveAutoServing++;
        else this.microwaveAutoServing = 0;
        // Empty cells end a row early, so the index wraps back to 0. Example: auto 2 with serving
        // 2 steps to 3, finds String.Empty and shows the row's first entry, "50 g".
        if (String.IsNullOrEmpty(autoMenu[this.microwaveAuto - 1, this.microwaveAutoServing]))
            this.microwaveAutoServing = 0;
        buttonMsg = autoMenu[this.microwaveAuto - 1, this.microwaveAutoServing];
        PlayOneShot(this.beepShort);
    }

    public void OnClockButton()
    {
        if (!canOn) return;

        // Takes effect once any two-second button message has expired; buttonTime is not updated
        // here.
        this.clockOn = !this.clockOn;
        PlayOneShot(this.beepShort);
    }

    public void OnMicrowaveDoor(float angle)
    {
        // Angles above 0.1 count as open; opening during cooking pauses through OnStopButton.
        if (angle > 0.1f) doorClosed = false;
        else
        {
            doorClosed = true;
        }

        if (this.state == "ON" && !doorClosed) OnStopButton();
    }


    public void OnMicrowaveDoorSwitch(DisassembleState distate)
    {
        // Any state other than Assembled marks the door open; only OnMicrowaveDoor sets it closed
        // again, so start stays blocked until then.
        if (distate != DisassembleState.Assembled)
        {
            doorClosed = false;
            if (this.state == "ON" && !doorClosed) OnStopButton();
        }
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate != DisassembleState.Assembled)
        {
            // After canOn becomes false FixedUpdate stops writing, so the display stays blank.
            lcdDisplay.text = String.Empty;
            foreach (GameObject go in this.microwaveListeners)
            {
                if (go) go.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
            }
            foreach (GameObject food in foods)
            {
                if (food)
                {
                    ToasterBread[] toasts = food.GetComponentsInChildren<ToasterBread>();
                    foreach (ToasterBread toast in toasts) toast.OnLinkedTouch(false);
                }
            }

            canOn = false;
        }
    }

    public void OnFoodEnter(Collider foodcol)
    {
        GameObject food = foodcol.gameObject;
        // Duplicate enters are ignored, so a single exit removes the object.
        if (!foods.Contains(food)) foods.Add(food);
    }

    public void OnFoodExit(Collider foodcol)
    {
        GameObject food = foodcol.gameObject;
        foods.Remove(food);
    }

    private string UpdateMicrowaveTimeDisplay()
    {
        // Truncates fractions: 125.7 s becomes 125, shown as "02:05"; minutes are taken modulo 60.
        int secondsLeft = (int)microwaveTime;

        string strTime = string.Format("{0:D2}:{1:D2}", secondsLeft / 60 % 60, secondsLeft % 60);

        this.lcdDisplay.text = strTime;

        return strTime;
    }

    private void PlayOneShot(AudioClip clip)
    {
        // A separate temporary object per beep lets beeps overlap; it sits at the oven's world
        // position with full 3D blend and is destroyed after the clip length.
        GameObject go = new GameObject("Microwave sound");
        AudioSource audiosrc = go.AddComponent<AudioSource>();
        go.transform.position = transform.position;
        audiosrc.playOnAwake = false;
        audiosrc.clip = clip;
        audiosrc.rolloffMode = AudioRolloffMode.Linear;
        audiosrc.spatialBlend = 1f;
        audiosrc.Play();
        Destroy(go, clip.length);
    }
}
