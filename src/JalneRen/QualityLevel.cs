namespace JalneRen
{
	/// <summary>
	/// Effect quality setting (Settings.qualityLevel); High allows more particles.
	/// </summary>
	public enum QualityLevel
	{
		Low,
		High
	}
}
