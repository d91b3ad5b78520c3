namespace JalneRen
{
	/// <summary>
	/// Life of the PowerUpContainer. Appearing: flying across, can be shot; Opening: lids swing open;
	/// Waiting: open, flying on; Done: left the screen. Spawn is the name the bullet check uses for
	/// the shootable flight, the same state as Appearing.
	/// </summary>
	public enum PowerUpStates
	{
		Appearing,
		Spawn = Appearing,
		Opening,
		Waiting,
		Done
	}
}
