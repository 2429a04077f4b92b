/*
 * Declares a memory instruction that carries a bit number and a group, both 0 by default, and
 * renders as a pldb line.
 */
namespace cyrivik
{
    public class ZaldetiaGroupPatternLoadMemoryInstruction : ZaldetiaMemoryInstruction
	{
		private int mBitNumber;
		private int mGroup;

		public ZaldetiaGroupPatternLoadMemoryInstruction()
		{
			mBitNumber = 0;
			mGroup = 0;
		}

		public int Group
		{
			get
			{
				return this.mGroup;
			}

			set
			{
				this.mGroup = value;
			}
		}

		public int Bit
		{
			get
			{
				return this.mBitNumber;
			}

			set
			{
				this.mBitNumber = value;
			}
		}
		/// <summary>
		/// The bit comes before the group in the output: time 4, bit 2 and group 1 give "pldb 4
		/// ,2,1 ; comment".
		/// </summary>
		public override string ToString()
		{
			return "pldb " + this.AbsoluteTime.ToString() +
			       " ," + this.mBitNumber.ToString() +
			       "," + this.mGroup.ToString() + 
			       " ; " + this.Comment;
		}

		/// <summary>
		/// The arguments take the bit number before the group, the same order as in the output
		/// text.
		/// </summary>
		public ZaldetiaGroupPatternLoadMemoryInstruction( double absoluteTime, int bitNumber, int group, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
			this.mBitNumber = bitNumber;
			this.mGroup = group;
		}
	}
}
