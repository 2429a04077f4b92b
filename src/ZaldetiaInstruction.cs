/*
 * Base for timed instructions, holding an absolute time, a comment and an aux collection of mask
 * instructions. Its IComparable implementation orders instructions by time, which lets collections
 * sort them.
 */
using System;

public class ZaldetiaInstruction : IComparable
{
	#region Private Instance Variables
	private string						mComment;
	private double						mAbsoluteTime;
	private AuxInstructionCollection	auxInstructions;
	
	#endregion
	#region Comparable Interface Implementation
	/// <summary>
	/// Orders instructions by absolute time. obj must be a ZaldetiaInstruction, or the as-cast
	/// yields null and the call throws.
	/// </summary>
	public virtual int CompareTo(Object obj)
	{
		ZaldetiaInstruction otherInstruction = obj as ZaldetiaInstruction;
		// Equal times compare as 0, and ArrayList.Sort is not stable, so instructions with equal
		// times may swap order when sorted.
		return this.mAbsoluteTime.CompareTo(otherInstruction.AbsoluteTime);
	}
	#endregion
	#region Constructors
	public ZaldetiaInstruction() 
	{
		this.mComment = "";
        this.mAbsoluteTime = 0;
        this.auxInstructions = new AuxInstructionCollection();
	}
	
	public ZaldetiaInstruction(double time, string comment, AuxInstructionCollection auxInstructions) 
	{
		this.mComment = comment;
		this.mAbsoluteTime = time;
		// Stores the caller's collection reference as given, null included, without copying it.
		// The default constructor instead creates an empty collection.
		this.auxInstructions = auxInstructions;
	}
	#endregion
	#region Public Instance Properties
	public string Comment 
	{
        get { return mComment; }
        set { mComment = value; }
    }
    
    public double AbsoluteTime 
    { 
    	get { return mAbsoluteTime; } 
    	set { mAbsoluteTime = value; } 
    }
    
    public AuxInstructionCollection AuxInstructions
    {
    	get { return auxInstructions; }
    	set { auxInstructions = value; }
    }
	#endregion
}
