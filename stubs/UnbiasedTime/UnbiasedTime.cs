// Replacement for the UnbiasedTime plugin (a clock the player cannot move by changing the device
// time): here it reads the machine clock.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime _instance = new UnbiasedTime();

	public static UnbiasedTime Instance
	{
		get { return _instance; }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
