namespace JalneRen
{
	/// <summary>
	/// What an opened power-up container drops.
	/// </summary>
	public enum PowerUpTypes
	{
		Coins,
		Shield,
		Freeze,
		Split
	}
}
