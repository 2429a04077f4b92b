/*
 * Reset instruction with no extra fields, created by ZaldetiaResetInstructionFile for each jmpv
 * line.
 */
using System;

public class ZaldetiaJmpvInstruction : ZaldetiaResetInstruction
{
	public ZaldetiaJmpvInstruction()
        {
        }
        public ZaldetiaJmpvInstruction(double absoluteTime, String comment, AuxInstructionCollection auxInstructions) : base(absoluteTime, comment, auxInstructions)
	{
	}
}
