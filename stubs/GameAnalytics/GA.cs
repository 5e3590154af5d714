// Stand-in for the GameAnalytics SDK (GA.API.Design): design events are dropped; nothing is sent.
/// <summary>The analytics entry point.</summary>
public class GA
{
	/// <summary>The event APIs.</summary>
	public static class API
	{
		private static readonly Design s_Design = new Design();

		public static Design Design
		{
			get { return s_Design; }
		}
	}
}

/// <summary>Design (gameplay) events.</summary>
public class Design
{
	public void NewEvent(string eventName)
	{
	}
}
