/*
 * Times a toaster's lever. A touch starts a countdown whose length grows with a dial's rotation,
 * and when the countdown ends or PopToaster is called, the lever slides back to rest. Update moves
 * the slide switch back with Slerp, reports its offset to the spring, and sends the button logic a
 * zero movement at the moment of the pop. Dragging, canOn being false, or a disassembled switch or
 * rod halts the return.
 */
using UnityEngine;

[AddComponentMenu("Objects/Toaster")]
public class Toaster : MonoBehaviour {
	public float offTimer;
	public GameObject buttonLogic;
	public Disassemble slideSwitch;
	public Disassemble slideSpring;
	public Disassemble slideRod;
	public float transitionTime;
	public bool canOn = true;

	/// <summary>
	/// Another toaster, popped whenever this one is touched.
	/// </summary>
	public Toaster toaster;

	private float offTime;
	/// <summary>
	/// Dial fraction taken from OnLinkedRotation, equal to angle/300.
	/// </summary>
	private float offTimeMultiplier;
	private float popTime;
	private bool isOn;
	private Vector3 offPosition;
	private Disassemble dis;
	private bool isDragging;

	// Use this for initialization
	protected void Start () {
		dis = GetComponent<Disassemble>();
		if (slideSwitch) {
			offPosition = slideSwitch.transform.localPosition;
		}
	}

	// Update is called once per frame
	protected void Update () {
		if (isDragging)
			return;
		if (!slideSwitch)
			return;
		if (!canOn) {
			return;
		}
		if (slideSwitch.GetDisassembleState()==DisassembleState.Disassembled || slideRod.GetDisassembleState()==DisassembleState.Disassembled) {
			return;
		}
		// PopToaster sets offTime to the current time, so the pop happens on a following frame.
		if (isOn && Time.time>offTime) {
			buttonLogic.SendMessage("OnLinkedMovement", 0f, SendMessageOptions.DontRequireReceiver);
			popTime = Time.time;
			isOn = false;
		}
		if (!isOn && slideSwitch.transform.localPosition != offPosition) {
			// The factor grows from popTime and reaches 1 after transitionTime, placing the switch
			// exactly on offPosition so the check above ends the motion. With transitionTime 0.5,
			// 0.25 s elapsed gives 0.5.
			slideSwitch.transform.localPosition = Vector3.Slerp(slideSwitch.transform.localPosition, offPosition, (Time.time-popTime)/transitionTime);
			slideSpring.SendMessage("OnLinkedMovement", (slideSwitch.transform.localPosition-offPosition).magnitude, SendMessageOptions.DontRequireReceiver);
			slideSwitch.ResetProgressTransform();
		}
	}

	public void PopToaster() {
		if (isOn) {
			offTime = Time.time;
		}
	}

	public void OnLinkedTouch(bool onState) {
		if (dis && dis.GetDisassembleState()==DisassembleState.Disassembled) {
			return;
		}
		if (toaster) {
			toaster.PopToaster();
		}
		isOn = onState;
		if (isOn) {
			// With offTimer 10 and a dial at 150 degrees, the multiplier is 0.5, so the countdown
			// is 10*(1+1)=20 s.
			offTime = Time.time + offTimer*(1+2*offTimeMultiplier);
		}
	}

	public void OnLinkedRotation(float angle) {
		offTimeMultiplier = angle/300f;
	}

	public void OnDragStart() {
		isDragging = true;
	}
	
	public void OnDragStop() {
		isDragging = false;
		// Restarting popTime lets the slide-back begin again from zero once the player lets go.
		popTime = Time.time;
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if(distate != DisassembleState.Assembled) {
			PopToaster();
		}
	}
}
