/*
 * Reset instruction that carries a group number; ZaldetiaResetInstructionFile builds one from each
 * rxtb line. ToString writes "rxtb time,group ; comment", the layout the parser accepts. The
 * parameterless constructor only sets the group to 0. The Group property accepts any int, although
 * the parser supplies only unsigned digits.
 */
using System;

public class ZaldetiaFastClearResetInstruction : ZaldetiaResetInstruction
{
	//****************************************************************
	//private attributes
	//****************************************************************
	private int mGroup;

	//****************************************************************
	//public methods
	//****************************************************************
	public override String ToString()
	{
		return "rxtb " + this.AbsoluteTime + "," + mGroup + " ; " + this.Comment;
	}

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaFastClearResetInstruction()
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

	public ZaldetiaFastClearResetInstruction(double absoluteTime, int group, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions)
	{
		mGroup = group;
	}
}
