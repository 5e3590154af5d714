// Stand-in for Prime31's Flurry analytics binding: events are dropped; nothing is sent.
/// <summary>Analytics events.</summary>
public static class FlurryBinding
{
	public static void logEvent(string eventName)
	{
	}

	public static void logEvent(string eventName, bool isTimed)
	{
	}
}
