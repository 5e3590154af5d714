// Stand-in for Prime31's Flurry analytics binding: events are kept in memory; nothing is sent.
using System.Collections.Generic;

/// <summary>Analytics events.</summary>
public static class FlurryBinding
{
	/// <summary>Every event logged, in order.</summary>
	public static readonly List<string> Events = new List<string>();

	public static void logEvent(string eventName)
	{
		Events.Add(eventName);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Events.Add(eventName);
	}
}
