namespace JalneRen
{
	/// <summary>
	/// Life of a Ball. Appearing: it slides in from a side wall and then falls in; Normal: it bounces;
	/// Obsolete: popped, waiting to be put back in the pool. Spawn is the name the boss-entrance
	/// check uses for the same entering state (BossEight drops in while Appearing).
	/// </summary>
	public enum BallStates
	{
		Appearing,
		Spawn = Appearing,
		Normal,
		Obsolete
	}
}
