// Stand-in for the GameAnalytics SDK (outside analytics service): events are printed.
using System;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Start,
		Complete,
		Fail
	}

	public static class GameAnalytics
	{
		/// <summary>
		/// This stub only writes the event to the console. The GameAnalytics SDK sends it to its
		/// service.
		/// </summary>
		public static void NewProgressionEvent(GAProgressionStatus status, string progression, int score)
		{
			Console.WriteLine("[GameAnalytics] " + status + " " + progression + " " + score);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
		{
			Console.WriteLine("[GameAnalytics] " + status + " " + progression01 + ":" + progression02);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score)
		{
			Console.WriteLine("[GameAnalytics] " + status + " " + progression01 + ":" + progression02 + " " + score);
		}

		public static void NewDesignEvent(string eventName)
		{
			Console.WriteLine("[GameAnalytics] " + eventName);
		}
	}
}
