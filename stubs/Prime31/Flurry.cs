// Stand-in for the Prime31 Flurry plug-in (analytics): every call is recorded in StandIn.Analytics.
using System.Collections;
using System.Collections.Generic;
using StandIn;

public static class FlurryAnalytics
{
	public static void startSession(string apiKey) { Analytics.Flurry.Add(("startSession", apiKey, null)); }

	public static void logEvent(string eventName, bool isTimed = false) { Analytics.Flurry.Add(("logEvent", eventName, null)); }

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Analytics.Flurry.Add(("logEvent", eventName, parameters));
	}

	public static void endTimedEvent(string eventName) { Analytics.Flurry.Add(("endTimedEvent", eventName, null)); }
}

namespace StandIn
{
	/// <summary>What the game sent to the analytics services: the call, its name or key, and its values.</summary>
	public static class Analytics
	{
		public static readonly List<(string call, string name, IDictionary values)> Flurry = new List<(string, string, IDictionary)>();
		public static readonly List<(string call, string name, IDictionary values)> Fuse = new List<(string, string, IDictionary)>();

		static Analytics() { Engine.Resetting += () => { Flurry.Clear(); Fuse.Clear(); }; }
	}
}
