/*
 * Declares a Psyn instruction that adds nothing to the reset-instruction base.
 */
namespace cyrivik
{
    public class ZaldetiaPsynInstruction : ZaldetiaResetInstruction
	{
		public ZaldetiaPsynInstruction()
		{
		}

		public ZaldetiaPsynInstruction( double absoluteTime, string comment, AuxInstructionCollection auxInstructions) : base( absoluteTime, comment, auxInstructions)
		{
		}
	}
}
