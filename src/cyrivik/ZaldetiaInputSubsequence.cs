/*
 * Holds one parsed sequence line: a space-separated string of color-prefixed bit tokens plus its
 * begin and end times. All three are settable, so the parser can fill in end times later.
 */
namespace cyrivik
{
	public class ZaldetiaInputSubsequence
	{
		private string mBitPattern;
		private double mBeginTime;
		private double mEndTime;

		public ZaldetiaInputSubsequence( string bitPattern, double beginTime, double endTime)
		{
			this.mBeginTime = beginTime;
			this.mBitPattern = bitPattern;
			this.mEndTime = endTime;
		}

		public string BitPattern 
		{
			get
			{
				return this.mBitPattern;
			}
			set
			{
				this.mBitPattern = value;
			}
		}

		public double BeginTime
		{
			get
			{
				return this.mBeginTime;
			}
			set
			{
				this.mBeginTime = value;
			}
		}

		/// <summary>
		/// Holds -1 for a hang line until the parser replaces it with a real end time.
		/// </summary>
		public double EndTime
		{
			get
			{
				return this.mEndTime;
			}
			set
			{
				this.mEndTime = value;
			}
		}
	}
}
