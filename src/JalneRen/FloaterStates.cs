namespace JalneRen
{
	/// <summary>
	/// Life of a Floater; Done tells the owner it can go back to the pool.
	/// </summary>
	public enum FloaterStates
	{
		Appearing,
		Floating,
		Disappearing,
		Collecting,
		Done
	}
}
