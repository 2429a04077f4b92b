/*
 * Wraps an integer value and a comment, and answers bit queries on the value.
 */
namespace cyrivik
{
    public class AuxInstruction
	{
		private int val;
		private string comments;

		public AuxInstruction(int val, string comments)
		{
			this.val = val;
			this.comments = comments;
		}

		public bool IsBitEnabled( int bit)
		{
			if (((uint)this.val & (1 << bit)) > 0)
				return true;
			else
				return false;
		}
		public AuxInstruction()
		{
		}

		/// <summary>
		/// Counts halvings until the value reaches zero, which is its bit length: 5 (binary 101)
		/// gives 3, and zero or a negative value gives 0.
		/// </summary>
		public int GetNumActiveBits()
		{
			int count = 0;
			int b = this.val;
			while ( b > 0)
			{
				b = b/2;
				count ++;
			}
			return count;
		}

		public int Value
		{
			get
			{
				return this.val;
			}
		}
	}
}
