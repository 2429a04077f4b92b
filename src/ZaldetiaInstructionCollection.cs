/*
 * Mixed list of reset and memory instructions built on CollectionBase. Main fills it by appending
 * a whole reset collection and then a whole memory collection through the Add overloads. Sort then
 * reorders the inner ArrayList in place, using the elements' own comparison. MemoryInstructions
 * and ResetInstructions work the other way: on every access, each builds a fresh typed collection
 * of the matching elements in current list order. Adding to or removing from those results leaves
 * this list unchanged.
 */
using System;
using System.Collections;
using System.Text;

public class ZaldetiaInstructionCollection : CollectionBase
{
    public override String ToString()
    {
        StringBuilder tmp = new StringBuilder();
        foreach(ZaldetiaInstruction instruction in this)
        {
            // Puts one instruction per line, each ended with Environment.NewLine.
            tmp.Append(instruction.ToString()).Append(Environment.NewLine);
        }
        return tmp.ToString();
    }

    public ZaldetiaInstructionCollection()
    {
    }

    public ZaldetiaMemoryInstructionCollection MemoryInstructions
    {
        get
        {
            ZaldetiaMemoryInstructionCollection instructions = new ZaldetiaMemoryInstructionCollection();
            foreach(ZaldetiaInstruction instruction in this)
            {
                if(instruction is ZaldetiaMemoryInstruction) 
                {
                    instructions.Add((ZaldetiaMemoryInstruction)instruction);
                }
            }         
            return instructions;           
        }
    }

    public ZaldetiaResetInstructionCollection ResetInstructions
    {
        get
        {
            ZaldetiaResetInstructionCollection instructions = new ZaldetiaResetInstructionCollection();
            foreach(ZaldetiaInstruction instruction in this)
            {
                if(instruction is ZaldetiaResetInstruction) 
                {
                    instructions.Add((ZaldetiaResetInstruction)instruction);
                }
            }         
            return instructions;           
        }
    }

    public ZaldetiaInstruction this[int index] 
    {
        get 
        {
            return (ZaldetiaInstruction)List[index];
        }
        set 
        {
            List[index] = value;
        }
    }
    public int Add(ZaldetiaInstruction instruction)
    {
        return List.Add(instruction);
    }

    public void Add(ZaldetiaResetInstructionCollection resets)
    {
        foreach(ZaldetiaResetInstruction instruction in resets)
        {
            this.Add(instruction);
        }
    }

    public void Add(ZaldetiaMemoryInstructionCollection loads)
    {
        foreach(ZaldetiaMemoryInstruction instruction in loads)
        {
            this.Add(instruction);
        }
    }

    public void Sort()
    {
        // ArrayList.Sort is not stable, so instructions that compare as equal may change their
        // relative order. Every element must implement IComparable.
        this.InnerList.Sort();
    }
}
