// Stand-ins for the host engine's service packages the game names: Unity Analytics (prints each event),
// the Unity Purchasing failure reasons, and the UI namespace (nothing of it is used).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
		{
			Console.Out.WriteLine("Analytics: " + eventName + " {" + string.Join(",", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}");
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason { PurchasingUnavailable }

	public enum InitializationFailureReason { }
}

namespace UnityEngine.UI
{
	// keeps the namespace present for `using UnityEngine.UI;`
	internal static class Namespace
	{
	}
}
