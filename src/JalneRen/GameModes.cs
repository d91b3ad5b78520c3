namespace JalneRen
{
	/// <summary>
	/// Normal is the endless game, Easy its gentler start, Levels plays numbered levels with a
	/// progress bar and bosses.
	/// </summary>
	public enum GameModes
	{
		Normal,
		Easy,
		Levels
	}
}
