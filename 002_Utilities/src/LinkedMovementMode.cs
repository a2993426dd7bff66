/// <summary>
/// Which movement of a linked part drives a LinkedMovement, LinkedMovementCurve, LinkedTexture or
/// ButtonSlideSwitch, and how it is applied.
/// </summary>
public enum LinkedMovementMode {
	General,
	Translation,
	Rotation,
	FreeRotation,
	AbsoluteTranslation,
	AbsoluteRotation
}
