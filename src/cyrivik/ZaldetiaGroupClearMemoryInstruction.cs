/*
 * Declares a memory instruction that carries a group number, 0 by default, and renders as "clrb
 * time,group ; comment".
 */
namespace cyrivik
{
    public class ZaldetiaGroupClearMemoryInstruction : ZaldetiaMemoryInstruction
    {
		private int mGroup;

		public ZaldetiaGroupClearMemoryInstruction()
		{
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

		public override string ToString()
		{
			return "clrb " + this.AbsoluteTime.ToString() +
				"," + this.mGroup.ToString() +
				" ; " + this.Comment;
		}

		/// <summary>
		/// The time, comment and aux instructions go to the memory-instruction base, and only the
		/// group is stored here.
		/// </summary>
		public ZaldetiaGroupClearMemoryInstruction( double absoluteTime, int group, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
			this.mGroup = group;
		}
	}
}
