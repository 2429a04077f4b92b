/// <summary>
/// Base type for memory instructions that adds no members. The file parser and
/// ZaldetiaMemoryInstructionCollection handle instructions through it.
/// </summary>
public class ZaldetiaMemoryInstruction : ZaldetiaInstruction
{
	#region Constructors
	
	public ZaldetiaMemoryInstruction() {}
	
	public ZaldetiaMemoryInstruction(double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions) {}
	#endregion
}
