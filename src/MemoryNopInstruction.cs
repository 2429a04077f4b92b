/*
 * Field-less memory instruction that forwards time, comment and aux instructions to its base.
 */
using System;

public class MemoryNopInstruction : ZaldetiaMemoryInstruction
{
	public MemoryNopInstruction(double time, String comments, AuxInstructionCollection auxInstructions) 
		: base(time,comments, auxInstructions)
	{

	}
}
