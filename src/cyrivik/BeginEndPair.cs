/*
 * Holds a begin time and an end time as doubles and prints them as "(begin,end)".
 */
namespace cyrivik
{
	public struct BeginEndPair
	{
		public double begin;
		public double end;

		public override string ToString()
		{
			return "("+this.begin.ToString()+","+this.end.ToString()+")";
		}

		public BeginEndPair(double begin, double end)
		{
			this.begin = begin;
			this.end = end;
		}
	}
}
