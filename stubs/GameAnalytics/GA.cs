// Stand-in for the GameAnalytics SDK (GA.API.Design): design events are kept in memory; nothing is sent.
using System.Collections.Generic;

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
	/// <summary>Every event id logged, in order.</summary>
	public static readonly List<string> Events = new List<string>();

	public void NewEvent(string eventName)
	{
		Events.Add(eventName);
	}
}
