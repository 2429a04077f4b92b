/*
 * Memory instruction with no fields of its own; it forwards time, comment and aux instructions to
 * its base.
 */
using System;

public class MemoryFsynInstruction : ZaldetiaMemoryInstruction
{
	public MemoryFsynInstruction(double time, String comments, AuxInstructionCollection auxInstructions) 
		: base(time,comments, auxInstructions)
	{

	}
}
