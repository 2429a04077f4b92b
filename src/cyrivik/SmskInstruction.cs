namespace cyrivik
{
    /// <summary>
    /// Static mask (smsk). Its value stays in effect until the next smsk.
    /// </summary>
    public class SmskInstruction : AuxInstruction
	{
		public SmskInstruction( int val, string comments) : base( val, comments)
		{
		}
	}
}
