using UnityEngine;

/// <summary>
/// The buttons of the controller held with the VR viewer, read as keys while VRMouseOrbit's VR
/// view is on (from Init to UnInit; before and after, every button reads up and the touch
/// Canceled). The main trigger (Return) is also seen as one touch for VRMouseOrbit, as
/// StylusTracker sees the mouse: Began on the frame it goes down, Stationary while it is held,
/// Ended on the frame it is let go, Canceled while it is up. A press let go within maxTapDuration
/// is a tap (holding it walks instead); taps that follow each other within tapInterval count up.
/// The top trigger (Space) fires, and the arrows move through the weapons (up, down) and the time
/// slider (left, right) in WeaponUI and LevelUI. The state moves on once a frame, at the first call
/// of that frame.
/// </summary>
public static class VRControllerTracker {
	const KeyCode mainTrigger = KeyCode.Return;
	const KeyCode topTrigger = KeyCode.Space;
	const KeyCode weaponUp = KeyCode.UpArrow;
	const KeyCode weaponDown = KeyCode.DownArrow;
	const KeyCode weaponLeft = KeyCode.LeftArrow;
	const KeyCode weaponRight = KeyCode.RightArrow;
	const float maxTapDuration = 0.5f;
	const float tapInterval = 0.5f;

	static bool initialized;
	static TouchPhase phase = TouchPhase.Canceled;
	static int tapCount;
	static int lastFrame = -1;
	static bool wasHeld;
	static float pressTime;
	/// <summary>
	/// The last tap so far in a run of taps: its count and when it was let go.
	/// </summary>
	static int runCount;
	static float runTime;

	public static TouchPhase touchPhase {
		get {
			Advance();
			return phase;
		}
	}

	public static void Init() {
		initialized = true;
		// The trigger's state from an earlier VR view is not carried on.
		wasHeld = false;
		runCount = 0;
	}

	public static void UnInit() {
		initialized = false;
		phase = TouchPhase.Canceled;
		tapCount = 0;
	}

	/// <summary>
	/// Called every frame. The controller gives no position, so the scale changes nothing here.
	/// </summary>
	public static void UpdateTapCount(float scale) {
		Advance();
	}

	/// <summary>
	/// True while the main trigger is down and on the frame it is let go.
	/// </summary>
	public static bool IsValidTouchPhase() {
		Advance();
		return phase != TouchPhase.Canceled;
	}

	/// <summary>
	/// On the Ended frame, the number of the tap in its run (1 for a single tap), or 0 when the
	/// trigger was held too long to be a tap; 0 on other frames.
	/// </summary>
	public static int GetTapCount() {
		Advance();
		return tapCount;
	}

	public static bool GetMainTriggerDown() {
		return initialized && Input.GetKeyDown(mainTrigger);
	}

	public static bool GetTopTriggerDown() {
		return initialized && Input.GetKeyDown(topTrigger);
	}

	public static bool GetTopTriggerUp() {
		return initialized && Input.GetKeyUp(topTrigger);
	}

	public static bool GetWeaponUpDown() {
		return initialized && Input.GetKeyDown(weaponUp);
	}

	public static bool GetWeaponDownDown() {
		return initialized && Input.GetKeyDown(weaponDown);
	}

	public static bool GetWeaponLeftDown() {
		return initialized && Input.GetKeyDown(weaponLeft);
	}

	public static bool GetWeaponLeftUp() {
		return initialized && Input.GetKeyUp(weaponLeft);
	}

	public static bool GetWeaponRightDown() {
		return initialized && Input.GetKeyDown(weaponRight);
	}

	public static bool GetWeaponRightUp() {
		return initialized && Input.GetKeyUp(weaponRight);
	}

	static void Advance() {
		if (!initialized) {
			return;
		}
		int frame = Time.frameCount;
		if (frame == lastFrame) {
			return;
		}
		// When the clock has started again (a new world), the trigger's earlier state is not
		// carried on.
		if (frame < lastFrame) {
			wasHeld = false;
			runCount = 0;
		}
		lastFrame = frame;

		bool held = Input.GetKey(mainTrigger);
		float now = Time.unscaledTime;
		tapCount = 0;
		if (held && !wasHeld) {
			phase = TouchPhase.Began;
			pressTime = now;
		} else if (held) {
			phase = TouchPhase.Stationary;
		} else if (wasHeld) {
			phase = TouchPhase.Ended;
			if (now - pressTime <= maxTapDuration) {
				bool inRun = runCount > 0 && pressTime - runTime <= tapInterval;
				runCount = inRun ? runCount + 1 : 1;
				runTime = now;
				tapCount = runCount;
			} else {
				runCount = 0;
			}
		} else {
			phase = TouchPhase.Canceled;
		}
		wasHeld = held;
	}
}
