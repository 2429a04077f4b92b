/*
 * Memory instruction that holds one group number with the base time, comment and aux instructions;
 * ToString prints it as "togb time,group ; comment". It has the same shape as
 * ZaldetiaGroupSetMemoryInstruction.
 */
using System;

/// <summary>
/// Group toggle, written as "togb"; Main adds MEMORY_LATENCY to it.
/// </summary>
public class ZaldetiaGroupTogMemoryInstruction : ZaldetiaMemoryInstruction
{	//****************************************************************
	//private attributes
	//****************************************************************
	private int mGroup;

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaGroupTogMemoryInstruction()
	{
		mGroup = 0;
	}

	//****************************************************************
	//properties
	//****************************************************************
	public int Group
	{
		get
		{
			return mGroup;
		}
		set
		{
			mGroup = value;
		}
	}
	public override String ToString()
	{
		return "togb " + this.AbsoluteTime + "," + mGroup + " ; " + this.Comment;
	}
	/// <summary>
	/// Full constructor. The parameterless one only sets the group to 0, and the Group property
	/// accepts any int.
	/// </summary>
	public ZaldetiaGroupTogMemoryInstruction(double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mGroup = group;
	}
}
