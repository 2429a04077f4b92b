/*
 * Declares an Fsyn instruction that adds nothing to the reset-instruction base.
 */
namespace cyrivik
{
    public class ZaldetiaFsynInstruction : ZaldetiaResetInstruction
	{
		public ZaldetiaFsynInstruction()
		{
		}

		public ZaldetiaFsynInstruction( double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
		}
	}
}
