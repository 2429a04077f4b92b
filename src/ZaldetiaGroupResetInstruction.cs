/// <summary>
/// Group reset instruction.
/// </summary>
public class ZaldetiaGroupResetInstruction : ZaldetiaResetInstruction
{
	#region Private Instance Variables
	
	/// <summary>
	/// Group number, 0 when the parameterless constructor is used.
	/// </summary>
	private int mGroup;
	
	#endregion
	#region Public Properties
	
	/// <summary>
	/// Renders "rstb &lt;time&gt;,&lt;group&gt; ; &lt;comment&gt;", so time 3, group 2 and comment
	/// "a" give "rstb 3,2 ; a".
	/// </summary>
	public override string ToString()
	{
		return "rstb " + 
				this.AbsoluteTime.ToString() + 
				"," + 
				this.mGroup.ToString() + 
				" ; " + 
				this.Comment;
	}
	
	#endregion
	#region Constructors
	public ZaldetiaGroupResetInstruction(double absoluteTime, int group, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions)
	{
		this.mGroup = group;
	}
	/// <summary>
	/// Implicitly runs the base parameterless constructor, so time is 0, the comment is empty and a
	/// new aux collection exists.
	/// </summary>
	public ZaldetiaGroupResetInstruction() 
	{
        this.mGroup = 0;
	}
	#endregion
	#region Public Properties
	public int Group 
	{
		get { return this.mGroup; } 
		set { this.mGroup = value; } 
	}
	#endregion
}
