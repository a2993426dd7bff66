using UnityEngine;

/// <summary>
/// The left mouse button (a stylus reaches the game as the mouse) seen as one touch, for
/// MouseOrbit and VRMouseOrbit: touchPhase is Began on the frame the button goes down, Moved or
/// Stationary while it is held (as the pointer moves or not), Ended on the frame it is let go and
/// Canceled while it is up. A press let go within maxTapDuration, never further than tapSlop pixels
/// (times the scale) from where it began, is a tap; taps that follow each other within tapInterval
/// and tapRadius count up, as a touch's tap count does. The state moves on once a frame, at the
/// first call of that frame, so Update, LateUpdate and OnGUI (which runs more than once a frame)
/// all read the same frame.
/// </summary>
public static class StylusTracker {
	const float maxTapDuration = 0.5f;
	const float tapInterval = 0.5f;
	const float tapSlop = 10.0f;
	const float tapRadius = 40.0f;

	static TouchPhase phase = TouchPhase.Canceled;
	static int tapCount;
	static float scale = 1.0f;
	static int lastFrame = -1;
	static bool wasHeld;
	static Vector2 lastPosition;
	static Vector2 pressPosition;
	static float pressTime;
	static bool strayed;
	/// <summary>
	/// The last tap so far in a run of taps: its count, and where and when it was let go.
	/// </summary>
	static int runCount;
	static Vector2 runPosition;
	static float runTime;

	public static TouchPhase touchPhase {
		get {
			Advance();
			return phase;
		}
	}

	/// <summary>
	/// True while the button is down and on the frame it is let go.
	/// </summary>
	public static bool IsValidTouchPhase() {
		Advance();
		return phase != TouchPhase.Canceled;
	}

	/// <summary>
	/// On the Ended frame, the number of the tap in its run (1 for a single tap), or 0 when the
	/// press was not a tap; 0 on other frames.
	/// </summary>
	public static int GetTapCount() {
		Advance();
		return tapCount;
	}

	/// <summary>
	/// The tap has been used: the touch reads Canceled for the rest of this frame, and the next tap
	/// counts from 1.
	/// </summary>
	public static void Reset() {
		Advance();
		phase = TouchPhase.Canceled;
		tapCount = 0;
		runCount = 0;
	}

	/// <summary>
	/// Called every frame; scale is the screen's pixels per interface unit.
	/// </summary>
	public static void UpdateTapCount(float scale) {
		StylusTracker.scale = scale;
		Advance();
	}

	static void Advance() {
		int frame = Time.frameCount;
		if (frame == lastFrame) {
			return;
		}
		// When the clock has started again (a new world), the button's earlier state is not carried
		// on. After frames in which nothing asked it is: a press from then is too old to be a tap.
		if (frame < lastFrame) {
			wasHeld = false;
			runCount = 0;
		}
		lastFrame = frame;

		bool held = Input.GetMouseButton(0);
		Vector2 position = Input.mousePosition;
		float now = Time.unscaledTime;
		tapCount = 0;
		if (held && !wasHeld) {
			phase = TouchPhase.Began;
			pressPosition = position;
			pressTime = now;
			strayed = false;
		} else if (held) {
			phase = position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
		} else if (wasHeld) {
			phase = TouchPhase.Ended;
		} else {
			phase = TouchPhase.Canceled;
		}

		if (held || wasHeld) {
			if ((position - pressPosition).magnitude > tapSlop * scale) {
				strayed = true;
			}
		}
		if (phase == TouchPhase.Ended) {
			if (!strayed && now - pressTime <= maxTapDuration) {
				bool inRun = runCount > 0 && pressTime - runTime <= tapInterval && (pressPosition - runPosition).magnitude <= tapRadius * scale;
				runCount = inRun ? runCount + 1 : 1;
				runPosition = position;
				runTime = now;
				tapCount = runCount;
			} else {
				runCount = 0;
			}
		}

		wasHeld = held;
		lastPosition = position;
	}
}
