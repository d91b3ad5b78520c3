/*
 * Defines integer event ids 0 to 7, plus a second set of names that reuse those same values, so
 * each value can be reached by two names.
 */
using UnityEngine;

namespace JalneRen
{
	public class GameEvents
	{
		public const int Touch				= 0;
		public const int Done				= 1;
		public const int GameOver 			= 2;
		public const int Second_Chance 		= 3;
		public const int Declined			= 4;
		public const int Reward				= 5;
		public const int Error				= 6;
		public const int Pause				= 7;
		
		/// <summary>
		/// One past the highest id (7), so valid ids run from 0 to nrOfEvents - 1.
		/// </summary>
		public const int nrOfEvents			= 8;

		public const int Resume				= Touch;
		public const int Next				= Done;
		public const int Result				= GameOver;
		public const int SecondChanceRequested	= Second_Chance;
		public const int SecondChanceDeclined	= Declined;
		public const int ExtraLife			= Reward;
		public const int RewardedVideoSkipped	= Error;
		public const int PauseButtonPressed	= Pause;
		/// <summary>
		/// End equals nrOfEvents, which is 8, so it lies outside the range of any event id.
		/// </summary>
		public const int End				= nrOfEvents;
	}
}
