// Required modules
using UnityEngine;

[AddComponentMenu("Objects/Phone Keypad")]
public class PhoneKeypad : MonoBehaviour
{

    /// <summary>
    /// Receivers of this key's digit and of disassembly notices; null entries are skipped.
    /// </summary>
    public GameObject[] listeners = new GameObject[0];
    public TextMesh screenText;
    /// <summary>
    /// Text this key sends when touched.
    /// </summary>
    public string myNumber;
    public int digitLimit = 8;
    public AudioClip beepSoundClip;
    public bool canOn = true;
    public bool clearScreenOnDisassemble = false;

    string currentCombination;

    private Disassemble dis;

    // Use this for initialization
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }

    /// <summary>
    /// Called on the display instance by each key: the digit is appended and only the last
    /// digitLimit characters are kept. Example: with limit 8, "12345678" plus "9" becomes
    /// "23456789". The first call starts from null, which concatenation treats as empty.
    /// </summary>
    public void OnKeypadCombination(string number)
    {
        currentCombination = currentCombination + number;

        if (currentCombination.Length > digitLimit)
        {
            currentCombination = currentCombination.Remove(0, currentCombination.Length - digitLimit);
        }
        print("currentCombination: " + currentCombination);

        if (screenText)
        {
            screenText.text = currentCombination;
        }

        // Needs an exact match of the kept text, so extra digits entered before it prevent the
        // unlock.
        if (currentCombination == "1337")
        {
            AchievementManager.Instance.UnlockAchievement("NOOB");
        }
    }

    public void OnTouch()
    {
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }
        if (!this.canOn)
        {
            return;
        }


        // Without a clip there is no sound, but listeners are still notified.
        if (beepSoundClip)
        {
            GameObject go = new GameObject("Beep sound");
            AudioSource audiosrc = go.AddComponent<AudioSource>();
            go.transform.position = transform.position;
            audiosrc.playOnAwake = false;
            audiosrc.clip = beepSoundClip;
            audiosrc.spatialBlend = 1.0f;
            audiosrc.Play();
            Destroy(go, beepSoundClip.length);
        }

        foreach (GameObject listener in this.listeners)
        {
            if (listener)
            {
                listener.SendMessage("OnKeypadCombination", myNumber, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{
			this.canOn = false;

			if (this.clearScreenOnDisassemble)
			{
				if (this.screenText)
					this.screenText.text = string.Empty;
			}

			foreach (GameObject link in this.listeners)
			{
				if (link)
				{
					// Forwarding lets a disassembled key also reach the display and any further
					// links.
					link.SendMessage("OnLinkedDisassemble", distate, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
