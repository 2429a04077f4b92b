/// <summary>
/// Clear all counters instruction.
/// </summary>
public class ZaldetiaGlobalResetInstruction : ZaldetiaResetInstruction
{

	#region Public Properties
	
	/// <summary>
	/// Renders "rst &lt;time&gt; ; &lt;comment&gt;". The time goes through double.ToString, so it
	/// follows the current culture's decimal separator.
	/// </summary>
	public override string ToString()
	{
		return "rst " + this.AbsoluteTime.ToString() + " ; " + this.Comment;
	}
	
	#endregion
	#region Constructors
	
	/// <summary>
	/// Through the base constructors this sets time 0, an empty comment and a new empty aux
	/// collection.
	/// </summary>
	public ZaldetiaGlobalResetInstruction() : base() {}
	
	public ZaldetiaGlobalResetInstruction(double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions) {}
	
	#endregion
}
