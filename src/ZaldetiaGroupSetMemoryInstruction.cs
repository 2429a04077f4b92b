/*
 * Memory instruction that stores a single group number next to the base time, comment and aux
 * instructions; ToString prints it as "setb time,group ; comment".
 */
using System;

/// <summary>
/// Group set, written as "setb"; Main adds CLEAR_LATENCY to it, not MEMORY_LATENCY.
/// </summary>
public class ZaldetiaGroupSetMemoryInstruction : ZaldetiaMemoryInstruction
{
	//****************************************************************
	//private attributes
	//****************************************************************
	private int mGroup;

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaGroupSetMemoryInstruction()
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
		return "setb " + this.AbsoluteTime + "," + mGroup + " ; " + this.Comment;
	}
	/// <summary>
	/// Full constructor. The parameterless one only sets the group to 0, and the Group property
	/// accepts any int.
	/// </summary>
	public ZaldetiaGroupSetMemoryInstruction(double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mGroup = group;
	}
}
