/*
 * Moves a pair of door leaves open and shut with three animation curves, run as a state machine in
 * Update: 0 closed, 1 opening, 2 open, 3 closing. Entering the trigger or an OnOpen message starts
 * opening. Staying in the trigger keeps refreshing the open timer, and the door closes itself
 * doorCloseTimeout seconds after the last refresh. All state changes go through StateTransition,
 * which stamps the phase start times that Update reads, plays sounds and messages listeners.
 */
using UnityEngine;

[AddComponentMenu("Objects/Automatic Door")]
public class AutomaticDoor : MonoBehaviour
{

	public AnimationCurve doorAnimationX;
	public AnimationCurve doorAnimationY;
	public AnimationCurve doorAnimationZ;
	public AudioClip openSound;
	public AudioClip closeSound;
	public GameObject doorL;
	public GameObject doorR;
	private Vector3 initialXR = Vector3.zero;
	private Vector3 initialXL = Vector3.zero;
	int state = 0;
	/// <summary>
	/// Phase start times: the opening and closing curves are evaluated at the seconds elapsed since
	/// these times.
	/// </summary>
	float openingTime = 0;
	float openTime = 0;
	float closingTime = 0;
	float animationDuration = 0;
	public float doorCloseTimeout = 5f;
	public GameObject[] listeners = new GameObject[0];
	// Use this for initialization
	void Start ()
	{
		if (doorR)
		{
			initialXR = doorR.transform.localPosition;
		}
		if (doorL)
		{
			initialXL = doorL.transform.localPosition;
		}

		// Unity keeps curve keys sorted by time, so the last key is each curve's end, and the
		// longest curve sets the duration. For example, X ending at 1.2 s, Y at 0.8 s and Z empty
		// gives 1.2 s.
		animationDuration = Mathf.Max(
			(doorAnimationX.length>0?doorAnimationX.keys[doorAnimationX.length - 1].time:0),
			(doorAnimationY.length>0?doorAnimationY.keys[doorAnimationY.length - 1].time:0),
			(doorAnimationZ.length>0?doorAnimationZ.keys[doorAnimationZ.length - 1].time:0)
		);
	}

	// Update is called once per frame
	void Update ()
	{
		switch (state)
		{
		case 0:
			//closed	
			break;
		case 1:
			//opening
			if (doorR && !doorR.GetComponent<Disassemble>().GetDisassembled())
				doorR.transform.localPosition = initialXR +
					new Vector3(
				        doorAnimationX.Evaluate(Time.time - openingTime),
				        doorAnimationY.Evaluate(Time.time - openingTime),
				        doorAnimationZ.Evaluate(Time.time - openingTime)
				);
			// The left leaf has the same offset subtracted, so the two leaves move in mirror
			// directions.
			if (doorL && !doorL.GetComponent<Disassemble>().GetDisassembled())
				doorL.transform.localPosition = initialXL -
					new Vector3(
				        doorAnimationX.Evaluate(Time.time - openingTime),
				        doorAnimationY.Evaluate(Time.time - openingTime),
				        doorAnimationZ.Evaluate(Time.time - openingTime)
				);
			if (Time.time - openingTime > animationDuration)
			{
				StateTransition(2);
			}
			break;
		case 2:
			//open
			if (Time.time - openTime > doorCloseTimeout)
			{
				StateTransition(3);
			}
			break;
		// Closing plays the curves backwards, evaluated at the duration minus the elapsed time.
		case 3:
			//closing
			if (doorR && !doorR.GetComponent<Disassemble>().GetDisassembled())
				doorR.transform.localPosition = initialXR +
					new Vector3(
				        doorAnimationX.Evaluate(animationDuration - (Time.time - closingTime)),
				        doorAnimationY.Evaluate(animationDuration - (Time.time - closingTime)),
				        doorAnimationZ.Evaluate(animationDuration - (Time.time - closingTime))
				);
			if (doorL && !doorL.GetComponent<Disassemble>().GetDisassembled())
				doorL.transform.localPosition = initialXL -
					new Vector3(
				        doorAnimationX.Evaluate(animationDuration - (Time.time - closingTime)),
				        doorAnimationY.Evaluate(animationDuration - (Time.time - closingTime)),
				        doorAnimationZ.Evaluate(animationDuration - (Time.time - closingTime))
				);
			if (Time.time - closingTime > animationDuration)
			{
				StateTransition(0);
			}
			break;
		}
	}

	void StateTransition (int newState)
	{
		switch (state)
		{
		case 0:
			if (newState == 1)
			{//opening
				openingTime = Time.time;
				if (openSound)
				{
					GetComponent<AudioSource>().PlayOneShot(openSound);
				}
			}
			break;
		case 1:
			if (newState == 2)
			{
				openTime = Time.time;
			}
			if (newState == 3)
			{
				// Reversing mid-opening back-dates closingTime so the curves resume at the current
				// offset. With a 2 s duration, opened 0.5 s ago, closingTime becomes now minus 1.5
				// s, so the curves are evaluated at 0.5 s and the door shuts in the remaining 0.5
				// s.
				closingTime = Time.time - (animationDuration - (Time.time - openingTime));
				if (closeSound)
				{
					GetComponent<AudioSource>().PlayOneShot(closeSound);
				}
			}
			break;
		case 2:
			if (newState == 3)
			{
				closingTime = Time.time;
				if (closeSound)
				{
					GetComponent<AudioSource>().PlayOneShot(closeSound);
				}
			}
			break;
		case 3:
			if (newState == 1)
			{
				openingTime = Time.time - (animationDuration - (Time.time - closingTime));
				if (openSound)
				{
					GetComponent<AudioSource>().PlayOneShot(openSound);
				}
			}
			break;
		}
		// The state is set even for pairs not handled above, with no time stamped. OnOpen while
		// open leaves the old openingTime, so the next Update returns to state 2 and notifies
		// listeners again.
		state = newState;
		// Listener messages share names with this class's OnOpen and OnClose, so another door in
		// the list follows this one.
		if (newState == 0)
		{
			foreach (GameObject listener in listeners){
				listener.SendMessage ("OnClose", SendMessageOptions.DontRequireReceiver);
			}
		}
		if (newState == 2)
		{
			foreach (GameObject listener in listeners){
				listener.SendMessage ("OnOpen", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnOpen ()
	{
		StateTransition(1);
	}

	public void OnClose ()
	{
		StateTransition(3);
	}

	public void OnStayOpen ()
	{
		openTime = Time.time;
	}

	void OnTriggerEnter ()
	{
		OnOpen();
	}

	void OnTriggerStay ()
	{
		OnStayOpen();
	}
}
