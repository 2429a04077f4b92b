/// <summary>
/// Memory instruction that carries a bit number and a group. ToString renders it as "ldb
/// &lt;time&gt; ,&lt;bit&gt;,&lt;group&gt; ; &lt;comment&gt;", which the ldb alternative of the
/// file parser accepts because blanks may appear before commas. The full constructor is the one the
/// parser calls, while the parameterless one sets both fields to 0.
/// </summary>
public class ZaldetiaGroupLoadMemoryInstruction : ZaldetiaMemoryInstruction
{
	#region Private Instance Variables
	
	private int mBitNumber;
	private int mGroup;
	
	#endregion
	#region Constructors
	public ZaldetiaGroupLoadMemoryInstruction() 
	{
		this.mBitNumber = 0;
        this.mGroup = 0;
	}
	#endregion
	#region Public Properties
	public int Group 
	{
		get { return this.mGroup; } 
		set { this.mGroup = value; } 
	}
	public int Bit 
	{
		get { return this.mBitNumber; } 
		set { this.mBitNumber = value; } 
	}
	
	#endregion
	
	public override string ToString()
	{
		return "ldb " + 
				this.AbsoluteTime.ToString() + 
				" ," + 
				this.mBitNumber.ToString() + 
				"," + 
				this.mGroup.ToString() + 
				" ; " + 
				this.Comment;
				
	}
	
	#region Constructors
	public ZaldetiaGroupLoadMemoryInstruction(double absoluteTime, int bitNumber, int group, string comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions)
	{
		this.mBitNumber = bitNumber;
		this.mGroup = group;
	}
	#endregion
}
