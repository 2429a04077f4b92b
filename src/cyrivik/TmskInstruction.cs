namespace cyrivik
{
    /// <summary>
    /// Temporary mask (tmsk). When present, it decides a bit over any smsk.
    /// </summary>
    public class TmskInstruction : AuxInstruction
	{
	}
}
