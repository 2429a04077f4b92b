/*
 * Declares a memory instruction that carries one bit number, 0 by default, and renders as an ld
 * line with the time, the bit and the trailing comment.
 */
namespace cyrivik
{
    public class ZaldetiaFullLoadMemoryInstruction : ZaldetiaMemoryInstruction
    {
		private int mBitNumber;

        public ZaldetiaFullLoadMemoryInstruction()
		{
			mBitNumber = 0;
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
		/// The output looks like "ld 12.5 ,3 ; text", and the space before the comma is part of the
		/// format.
		/// </summary>
		public override string ToString()
		{
			return "ld " + this.AbsoluteTime.ToString() +
			       " ," + this.mBitNumber.ToString() +
			       " ; " + this.Comment;
		}


		public ZaldetiaFullLoadMemoryInstruction( double absoluteTime, int bitNumber, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
			this.mBitNumber = bitNumber;
		}
	}
}
