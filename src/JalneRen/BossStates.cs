namespace JalneRen
{
	/// <summary>
	/// Type of Boss.bossState. Nothing sets or reads a boss state yet, so it has no members.
	/// </summary>
	public enum BossStates
	{
	}
}
