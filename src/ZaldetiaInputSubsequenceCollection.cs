/*
 * Typed list of ZaldetiaInputSubsequence objects that can count how often a bit token appears
 * across all of their bit patterns.
 */
using System;
using System.Collections;
using System.Text;
using cyrivik;

public class ZaldetiaInputSubsequenceCollection : CollectionBase
{
	/// <summary>
	/// Turns each "-G" into "-", splits on whitespace and counts tokens exactly equal to bit. For
	/// example, the patterns "3 5-G" and "5-" give 2 for "5-". Empty tokens left by repeated blanks
	/// never match a nonempty bit.
	/// </summary>
	public int GetNumberOfSplits(string bit)
	{
		int result = 0;
		foreach (ZaldetiaInputSubsequence subSeq in this)
		{
			string temp = subSeq.BitPattern.Replace("-G", "-");
			string[] bits = temp.Split();
			foreach (string b in bits)
			{
				if (b == bit)
					result++;
			}
		}
		return result;
	}
	public ZaldetiaInputSubsequence this[int index]
    {
		get 
		{
			return (ZaldetiaInputSubsequence)this.List[index];
		}
		set
		{
			this.List[index] = value;
		}
	}
    
    public override string ToString()
    {
    	StringBuilder sb = new StringBuilder();
		foreach (ZaldetiaInputSubsequence subseq in this)
        {
        	sb.Append(subseq.ToString()).Append(Environment.NewLine);
        }
        // Trim drops the final newline, so an empty collection yields an empty string.
        return sb.ToString().Trim();
    }

    #region Public Instance Methods

    public int Add(ZaldetiaInputSubsequence subsequence)
    {
        return this.List.Add(subsequence);
    }
	
    #endregion

    #region Constructor(s)

    public ZaldetiaInputSubsequenceCollection()
    {
    }

    #endregion
}
