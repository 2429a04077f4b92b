/*
 * Memory instruction that stores one bit number beside the base time, comment and aux
 * instructions; ToString prints it as "pld time ,bit ; comment". Main's latency loop does not list
 * this type, so its time is left unshifted. The parameterless constructor sets the bit to 0.
 */
using System;

public class ZaldetiaFullPatternLoadMemoryInstruction : ZaldetiaMemoryInstruction
{
	//****************************************************************
	//private attributes
	//****************************************************************
	private int mBitNumber;

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaFullPatternLoadMemoryInstruction()
	{
		mBitNumber = 0;
	}

	//****************************************************************
	//properties
	//****************************************************************

	public int Bit
	{
		get
		{
			return mBitNumber;
		}
		set
		{
			mBitNumber = value;
		}
	}

	
	public override String ToString()
	{
		return "pld " + this.AbsoluteTime + " ," + this.mBitNumber + " ; " + this.Comment; 
	}

	public ZaldetiaFullPatternLoadMemoryInstruction(double absoluteTime, int bitNumber, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mBitNumber = bitNumber;
	}
}
