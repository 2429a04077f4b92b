/*
 * Declares a memory instruction with no operands of its own; ToString gives "clr", the absolute
 * time, and the comment after a semicolon.
 */
namespace cyrivik
{
	public class ZaldetiaGlobalClearMemoryInstruction : ZaldetiaMemoryInstruction
	{
		public ZaldetiaGlobalClearMemoryInstruction()
		{
		}

		public override string ToString()
		{
			return "clr " + this.AbsoluteTime.ToString() +
				" ; " + this.Comment;
		}

		public ZaldetiaGlobalClearMemoryInstruction( double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
		}
	}
}
