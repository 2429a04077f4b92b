/*
 * Memory instruction that carries a bit number, a BlkDly value and a DirFlg value alongside the
 * base time, comment and aux instructions. ToString writes it back in the form "xld time ,bit
 * ,blkdly ,dir ; comment". The parameterless constructor zeroes all three fields. The full
 * constructor passes time, comment and aux data to the base and stores the rest. The properties
 * read and write the fields with no checks, so any int or double is accepted.
 */
using System;

public class ZaldetiaExpandedLoadMemoryInstruction : ZaldetiaMemoryInstruction
{
	//****************************************************************
	//private attributes
	//****************************************************************
    private int mBitNumber;
    private double mBlkDly;
    private int mDirFlg;

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaExpandedLoadMemoryInstruction()
	{
		mBitNumber = 0;
        mBlkDly = 0.0;
        mDirFlg = 0;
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
    public double BlkDly
    {
        get
        {
            return mBlkDly;
        }
        set
        {
            mBlkDly = value;
        }
    }
    
    public int DirFlg
    {
        get
        {
            return mDirFlg;
        }
        set
        {
            mDirFlg = value;
        }
    }

	
	public override String ToString()
	{
		return "xld " + this.AbsoluteTime + " ," + this.mBitNumber+ " ," + this.mBlkDly+ " ," + this.mDirFlg +" ; " + this.Comment; 
	}

	/// <summary>
	/// Main adds MEMORY_LATENCY to this type.
	/// </summary>
	public ZaldetiaExpandedLoadMemoryInstruction(double absoluteTime, int bitNumber, double blkDly, int dirFlg, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mBitNumber = bitNumber;
        mBlkDly = blkDly;
        mDirFlg = dirFlg;
	}
}
