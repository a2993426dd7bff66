/// <summary>
/// The linked value a LinkedVariable follows: a rotation angle or a movement distance.
/// </summary>
public enum LinkedCondition {
	Rotation,
	Movement
}
