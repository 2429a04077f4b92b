using System.Collections.Generic;
using System.Collections;
using cyrivik;

/// <summary>
/// Mask instructions to apply together with one timed instruction, in the order they were queued.
/// </summary>
public class AuxInstructionCollection : CollectionBase
{

    #region Public Instance Methods
    public AuxInstructionCollection()
    {
    }

    public int Add(AuxInstruction instruction)
    {
        return this.List.Add(instruction);
    }
    #endregion
    public AuxInstruction this[int index]
    {
        get
        {
            return (AuxInstruction)this.List[index];
        }
        set
        {
            this.List[index] = value;
        }
    }

    /// <summary>
    /// Retrieves the status of the specified bit using the last Static Mask (SM) or,
    /// if present, the last Temporary Mask (TM) instruction. Returns -1 if no mask
    /// instruction is present, 0 if the bit is disabled, or 1 if the bit is enabled.
    /// </summary>
    public int IsBitEnabled(int bit)
    {
        SmskInstruction smskInstruction = null;
        TmskInstruction tmskInstruction = null;
    	// A later entry of either type replaces an earlier one, so the last smsk and the last tmsk
    	// win.
    	for (int i = 0; i < this.Count; i++)
    	{
    		if (this.List[i] is SmskInstruction)
    			smskInstruction = (SmskInstruction)this.List[i];
    		else if (this.List[i] is TmskInstruction)
    			tmskInstruction = (TmskInstruction)this.List[i];
    	}
    	
        // A tmsk, when present, decides the result regardless of any smsk.
        if (tmskInstruction == null)
        {
            if (smskInstruction == null)
                return -1;
            if (smskInstruction.IsBitEnabled(bit))
                return 1;
            return 0;
        }
        else
        {
            if (tmskInstruction.IsBitEnabled(bit))
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Returns the largest active-bit count among the mask entries, or 0 when there are none.
    /// </summary>
    public int GetMaxNumBits()
    {
        int maxNumOfBits = 0;
        for (int i = 0; i < this.Count; i++)
        {
            if (this.List[i] is SmskInstruction)
            {
                SmskInstruction smsk = (SmskInstruction)List[i];
                if (smsk.GetNumActiveBits() > maxNumOfBits)
                    maxNumOfBits = smsk.GetNumActiveBits();
            }
            else if (this.List[i] is TmskInstruction)
            {
                TmskInstruction tmsk = (TmskInstruction)List[i];
                if (tmsk.GetNumActiveBits() > maxNumOfBits)
                    maxNumOfBits = tmsk.GetNumActiveBits();
            }
        }
        return maxNumOfBits;
    }
}
