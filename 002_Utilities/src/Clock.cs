/*
 * Shows either the current wall-clock time or a countdown on a TextMesh. In countdown mode, six
 * keypad digits set the time as mm:ss.ff, with arrow indicators marking the digit being edited.
 * Touch or remote-detonator messages start and pause the countdown. When it passes zero, each
 * listener receives countdownCompleteMessage.
 */
using UnityEngine;

[AddComponentMenu("Objects/Clock")]
public class Clock : MonoBehaviour {

    public enum ClockMode
    {
        Clock,
        Countdown
    }

    public string format;
    public TextMesh textMesh;
    public GameObject[] arrowIndicators;
    public ClockMode clockMode = ClockMode.Clock;
    public string countdownCompleteMessage = "OnCountdownComplete";
    public GameObject[] listeners;


    float countdownTime;
    bool countdownStarted;
    string currentCombination = "000000";
    int currentIdx;

    void Update()
    {
        if (clockMode == ClockMode.Clock)
        {
            textMesh.text = System.DateTime.Now.ToString(format);
        } else if (clockMode == ClockMode.Countdown)
        {
            if (countdownStarted)
                countdownTime -= Time.deltaTime;
            // The countdown can only go below zero while it is ticking. It then snaps to zero and
            // stops, so listeners are notified once per run.
            if (countdownTime < 0)
            {
                countdownTime = 0;
                countdownStarted = false;

                foreach (GameObject listener in listeners)
                {
                    listener.SendMessage(countdownCompleteMessage, SendMessageOptions.DontRequireReceiver);
                }
            }

            // Countdown text is updated only for this exact format. For example, 75.456 seconds
            // gives min 1, sec 15 and ms 46, shown as "01:15.46". The cap at 99 stops a fraction
            // such as 0.996 from rounding up to 100.
            if (format == "mm:ss.ff")
            {
                int min = (int)(countdownTime / 60 % 60);
                int sec = (int)(countdownTime % 60);
                int ms = Mathf.Min(99, Mathf.RoundToInt(100 * (countdownTime - (int)(countdownTime))));

                textMesh.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, ms);
            }
        }
    }

    public void OnRemoteDetonator(bool isOn)
    {
        OnLinkedTouch(isOn);
    }

    public void OnLinkedTouch(bool isOn)
    {
        if (clockMode == Clock.ClockMode.Countdown)
        {
            // True starts the countdown and false pauses it while keeping the remaining time. In
            // Clock mode the call is ignored.
            if (countdownStarted != isOn)
                countdownStarted = isOn;
        }
    }

    public void OnKeypadCombination(string number)
    {
        if(number == "<")
        {
            // "<" and ">" move the edit cursor cyclically over the six digit positions without
            // changing any digit.
            currentIdx = (currentIdx == 0 ? 5 : currentIdx - 1);
        }
        else if (number == ">")
        {
            currentIdx = (currentIdx == 5 ? 0 : currentIdx + 1);
        }
        else
        {
            char[] tempArray = currentCombination.ToCharArray();
            if (IsValidNumber(number))
            {
                tempArray[currentIdx] = number[0];
                // After a digit is written the cursor advances, wrapping from the last position to
                // the first, so entries can continue in a loop.
                currentIdx = (currentIdx == 5 ? 0 : currentIdx + 1);

                currentCombination = new string(tempArray);
                if (format == "mm:ss.ff")
                {
                    int min = System.Int32.Parse(currentCombination.Substring(0,2));
                    int sec = System.Int32.Parse(currentCombination.Substring(2, 2));
                    int ms = System.Int32.Parse(currentCombination.Substring(4, 2));

                    // Digits "012345" give 1 minute, 23 seconds and 45 hundredths, so
                    // countdownTime becomes 83.45.
                    countdownTime = 60 * min + sec + ms / 100f;
                }
            }
        }

        // The indicators are refreshed even after a rejected key, but only when exactly six are
        // assigned, one per digit.
        if (arrowIndicators.Length == 6)
        {
            foreach (GameObject arrow in arrowIndicators)
            {
                arrow.SetActive(false);
            }
            arrowIndicators[currentIdx].SetActive(true);
        }
    }

    bool IsValidNumber(string number)
    {
        int n;
        if(!System.Int32.TryParse(number, out n))
        {
            return false;
        }
        // Limiting the tens digits to 0–5 keeps the largest entry at 59:59.99.
        if(currentIdx == 0 && n > 5)    // first 2 digits are minutes
        {
            return false;
        }
        if (currentIdx == 2 && n > 5)   // second 2 digits are seconds
        {
            return false;
        }

        return true;
    }
}
