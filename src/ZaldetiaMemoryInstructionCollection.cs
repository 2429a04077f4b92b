/*
 * Typed list of memory instructions kept in insertion order. Sort reorders them by absolute time,
 * and ToString writes one instruction per line, each followed by a newline.
 */
using System;
using System.Collections;
using System.Text;

public class ZaldetiaMemoryInstructionCollection : CollectionBase 
{
	public ZaldetiaMemoryInstructionCollection() {}
	
	public int Add(ZaldetiaMemoryInstruction instruction)
	{
		return this.List.Add(instruction);
	}
	
	public ZaldetiaMemoryInstruction this[int index]
	{
		get 
		{
			return (ZaldetiaMemoryInstruction)this.List[index];
		}
		set
		{
			this.List[index] = value;
		}
	}	
	
	public void Sort()
	{
		// Sorts the inner ArrayList through ZaldetiaInstruction.CompareTo, so instructions with
		// equal times have no fixed relative order.
		this.InnerList.Sort();
	}
    
    public override string ToString()
    {
    	StringBuilder sb = new StringBuilder();
		foreach (ZaldetiaMemoryInstruction instruction in this)
        {
        	sb.Append(instruction.ToString()).Append(Environment.NewLine);
        }
        return sb.ToString();
    }
}
