/// <summary>
/// Base for reset instructions that adds nothing to ZaldetiaInstruction. ResetNopInstruction, the
/// other class here, has only the full constructor, so a time, a comment and an aux collection must
/// always be given.
/// </summary>
public class ZaldetiaResetInstruction : ZaldetiaInstruction
{
	#region Constructors

	public ZaldetiaResetInstruction() {}
	
	public ZaldetiaResetInstruction(double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions) {}
	
	#endregion
}

public class ResetNopInstruction : ZaldetiaResetInstruction
{
	public ResetNopInstruction(double time, string comments, AuxInstructionCollection auxInstructions)
		: base(time, comments, auxInstructions)
	{
	}

}
