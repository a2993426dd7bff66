/// <summary>
/// A part's state: still attached (the default), being taken off, or off.
/// </summary>
public enum DisassembleState {
	Assembled,
	InProgress,
	Disassembled
}
