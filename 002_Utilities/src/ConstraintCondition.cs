/// <summary>
/// The event that moves a Reconstrain on to its next Constraint: the part detaching, its movement,
/// its disassembly, a linked part's disassembly. WhenFacing is not triggered by an event: while it
/// is the current condition, Disassemble.CanDrag refuses to drag a part that is still blocked.
/// </summary>
public enum ConstraintCondition {
	Detach,
	Movement,
	Disassembled,
	LinkedDisassemble,
	WhenFacing
}
