/// <summary>
/// Clear all bitplanes instruction.
/// </summary>
public class ZaldetiaGlobalClearPlusResetInstruction : ZaldetiaResetInstruction
{

	#region Public Properties
	
	/// <summary>
	/// Renders "rht &lt;time&gt; ; &lt;comment&gt;", so time 2.5 with comment "x" gives "rht 2.5 ;
	/// x". The time is formatted with the current culture's number format.
	/// </summary>
	public override string ToString()
	{
		return "rht " + this.AbsoluteTime.ToString() + " ; " + this.Comment;
	}
	
	#endregion
	#region Constructors
	
	public ZaldetiaGlobalClearPlusResetInstruction() : base() {}
	
	public ZaldetiaGlobalClearPlusResetInstruction(double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions) {}
	
	#endregion
}
