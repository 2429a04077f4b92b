/*
 * Declares a memory instruction with no operands of its own; ToString gives "tog", the absolute
 * time, and the comment after a semicolon.
 */
namespace cyrivik
{
	public class ZaldetiaGlobalTogMemoryInstruction : ZaldetiaMemoryInstruction
	{
		public ZaldetiaGlobalTogMemoryInstruction()
		{
		}

		public override string ToString()
		{
			return "tog " + this.AbsoluteTime.ToString() +
				" ; " + this.Comment;
		}

		public ZaldetiaGlobalTogMemoryInstruction( double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
		}
	}
}
