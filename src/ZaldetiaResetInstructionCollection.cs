/*
 * Typed list of reset instructions built on CollectionBase. ZaldetiaResetInstructionFile appends
 * to it in file order, and ZaldetiaInstructionCollection copies its items out. Add returns the new
 * item's index, and ToString prints one instruction per line.
 */
using System;
using System.Collections;
using System.Text;

public class ZaldetiaResetInstructionCollection : CollectionBase
{
    public override String ToString()
    {
        StringBuilder tmp = new StringBuilder();
        foreach(ZaldetiaResetInstruction instruction in this)
        {
            tmp.Append(instruction.ToString()).Append(Environment.NewLine);
        }
        return tmp.ToString();
    }

    public ZaldetiaResetInstruction this[int index] 
    {
        get 
        {
            return (ZaldetiaResetInstruction)List[index];
        }
        set 
        {
            List[index] = value;
        }
    }
    public ZaldetiaResetInstructionCollection()
    {
    }
    public int Add(ZaldetiaResetInstruction instruction)
    {        
        return List.Add(instruction);
    }
}
