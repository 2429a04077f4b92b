/*
 * Declares a memory instruction with no operands of its own; ToString gives "set", the absolute
 * time, and the comment after a semicolon.
 */
namespace cyrivik
{
	public class ZaldetiaGlobalSetMemoryInstruction : ZaldetiaMemoryInstruction
	{
		public ZaldetiaGlobalSetMemoryInstruction()
		{
		}

		public override string ToString()
		{
			return "set " + this.AbsoluteTime.ToString() +
				" ; " + this.Comment;
		}

		public ZaldetiaGlobalSetMemoryInstruction( double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
		}
	}
}
