namespace JalneRen
{
	/// <summary>
	/// States of BallBlastGame's state machine; End is the number of states.
	/// </summary>
	public enum GameStates
	{
		Init,
		Idle,
		Playing,
		Playing_Done,
		SecondChanceGiven,
		Paused,
		Over,
		Payout,
		End
	}
}
