namespace JalneRen
{
	/// <summary>
	/// What the player picked in the second-chance offer.
	/// </summary>
	public enum SecondChanceResult
	{
		Watch_Ad,
		Extra_Life
	}
}
