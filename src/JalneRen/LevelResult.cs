namespace JalneRen
{
	/// <summary>
	/// Outcome of the running round; Unknown while it is still being played.
	/// </summary>
	public enum LevelResult
	{
		Unknown,
		Won,
		Lost
	}
}
