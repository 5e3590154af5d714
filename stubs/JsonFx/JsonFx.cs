// Stand-in for the JsonFx JSON library: the game only imports its namespace (PushNotification.cs), so no member is written.
namespace JsonFx.Json
{
	/// <summary>The library's JSON reader.</summary>
	public class JsonReader
	{
	}
}
