/// <summary>
/// What an AchievementTracker does to its achievement: add one to it, or unlock it.
/// </summary>
public enum AchievementAction {
	Increment,
	Unlock
}
