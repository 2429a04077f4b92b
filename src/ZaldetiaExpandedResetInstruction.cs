/*
 * Reset instruction that holds a BlkDly value and a DirFlg value besides the base time, comment
 * and aux instructions. ZaldetiaResetInstructionFile creates one from each xrst line. ToString
 * prints it back as "xrst time,blkdly,dir ; comment", the same comma layout the parser reads. The
 * properties change the fields without checks.
 */
using System;

public class ZaldetiaExpandedResetInstruction : ZaldetiaResetInstruction
{
	//****************************************************************
	//private attributes
	//****************************************************************
        private double mBlkDly;
        private int mDirFlg;

        public override String ToString()
	{
                return "xrst " + this.AbsoluteTime + "," + this.mBlkDly+ "," + this.mDirFlg + " ; " + this.Comment;
	}

	public ZaldetiaExpandedResetInstruction()
	{
		mBlkDly = 0.0;
                mDirFlg = 0;
	}

	public ZaldetiaExpandedResetInstruction(double absoluteTime, double BlkDly, int dirFlg, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime,comment, auxInstructions)
	{
		mBlkDly = BlkDly;
                mDirFlg = dirFlg;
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
}
