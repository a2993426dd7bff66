/// <summary>
/// The tool a part needs before it can be taken off; None, the default, needs no tool.
/// </summary>
public enum DisassembleTool {
	None
}
