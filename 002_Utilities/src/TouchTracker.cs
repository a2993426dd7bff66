using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts taps of the screen's touches, for MouseOrbit, VRMouseOrbit and LevelUI. A touch that
/// ends within maxTapDuration of its start, never further than tapSlop pixels (times the scale)
/// from where it began, is a tap; taps that follow each other within tapInterval and tapRadius
/// count up: 1 for a single tap, 2 for the second of a double tap. A touch that moved or was held
/// counts 0. The touches are looked at once a frame, at the first call of that frame.
/// </summary>
public static class TouchTracker {
	const float maxTapDuration = 0.5f;
	const float tapInterval = 0.5f;
	const float tapSlop = 10.0f;
	const float tapRadius = 40.0f;

	/// <summary>
	/// One finger's touch from its start.
	/// </summary>
	class Finger {
		public Vector2 pressPosition;
		public float pressTime;
		public bool strayed;
		public bool ended;
		public int tapCount;
	}

	static Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
	static float scale = 1.0f;
	static int lastFrame = -1;
	/// <summary>
	/// The last tap so far in a run of taps: its count, and where and when it ended.
	/// </summary>
	static int runCount;
	static Vector2 runPosition;
	static float runTime;

	/// <summary>
	/// Called every frame; scale is the screen's pixels per interface unit.
	/// </summary>
	public static void UpdateTapCount(float scale) {
		TouchTracker.scale = scale;
		Advance();
	}

	/// <summary>
	/// For a touch that ended this frame, the number of its tap in its run, or 0 when it was not a
	/// tap; 0 for a touch that has not ended.
	/// </summary>
	public static int GetTapCount(Touch touch) {
		Advance();
		Finger finger;
		if (touch.phase != TouchPhase.Ended || !fingers.TryGetValue(touch.fingerId, out finger)) {
			return 0;
		}
		return finger.tapCount;
	}

	static void Advance() {
		int frame = Time.frameCount;
		if (frame == lastFrame) {
			return;
		}
		// When the clock has started again (a new world), earlier touches are not carried on.
		if (frame < lastFrame) {
			fingers.Clear();
			runCount = 0;
		}
		lastFrame = frame;

		float now = Time.unscaledTime;
		Dictionary<int, Finger> present = new Dictionary<int, Finger>();
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			Finger finger;
			// A finger not seen before, or seen ending, starts a new touch here.
			if (touch.phase == TouchPhase.Began || !fingers.TryGetValue(touch.fingerId, out finger) || finger.ended) {
				finger = new Finger();
				finger.pressPosition = touch.position;
				finger.pressTime = now;
			}
			present[touch.fingerId] = finger;

			finger.tapCount = 0;
			if ((touch.position - finger.pressPosition).magnitude > tapSlop * scale) {
				finger.strayed = true;
			}
			if (touch.phase == TouchPhase.Canceled) {
				finger.ended = true;
			} else if (touch.phase == TouchPhase.Ended) {
				finger.ended = true;
				if (!finger.strayed && now - finger.pressTime <= maxTapDuration) {
					bool inRun = runCount > 0 && finger.pressTime - runTime <= tapInterval && (finger.pressPosition - runPosition).magnitude <= tapRadius * scale;
					runCount = inRun ? runCount + 1 : 1;
					runPosition = touch.position;
					runTime = now;
					finger.tapCount = runCount;
				} else {
					runCount = 0;
				}
			}
		}
		fingers = present;
	}
}
