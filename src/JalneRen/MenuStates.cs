namespace JalneRen
{
	/// <summary>
	/// Slide state of the Menu: Opening and Closing while it animates.
	/// </summary>
	public enum MenuStates
	{
		Closed,
		Opening,
		Open,
		Closing
	}
}
