/*
 * Stores a bit number and a group number next to the base time, comment and aux instructions. The
 * parameterless constructor zeroes both, and the properties change them without checks.
 */
using System;

/// <summary>
/// Load with an embedded clear, written as "ldbc time,bit,group"; Main adds MEMORY_LATENCY to it.
/// </summary>
public class ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction : ZaldetiaMemoryInstruction
{
	private int mBit;
	private int mGroup;

	public override String ToString()
        {
                // Fields are separated by plain commas, not the " ," used by the xld and pld
                // forms.
                return "ldbc " + this.AbsoluteTime + "," + mBit + "," + mGroup + " ; " + this.Comment;
        }

	public ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction()
	{
		mBit = 0;
		mGroup = 0;
	}
	public ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction(double absoluteTime, int bitNumber, int group, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mBit = bitNumber;
		mGroup = group			;
	}
	public int Bit
	{
		get
		{
			return mBit;
		}
		set
		{
			mBit = value;
		}
	}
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
}
