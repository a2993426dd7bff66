/// <summary>
/// The event an AchievementTracker waits for.
/// </summary>
public enum AchievementCondition {
	CameraEnter,
	Disassemble,
	TriggerEnter,
	LinkedCrash,
	LinkedTouch,
	CollisionEnter
}
