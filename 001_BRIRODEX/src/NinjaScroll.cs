/// <summary>
/// A ninja scroll hidden in a mission, from itemXML/collectibles.xml; found once its id is a
/// PlayerPrefs key.
/// </summary>
public class NinjaScroll
{
	public string id = string.Empty;
	public string info = string.Empty;
	// The mission it is hidden in, e.g. "1-2" (shown as "World 1-2").
	public string level = string.Empty;
}
