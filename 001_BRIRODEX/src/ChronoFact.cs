/// <summary>
/// A historical fact found in a mission, from itemXML/collectibles.xml; found once its id is a
/// PlayerPrefs key.
/// </summary>
public class ChronoFact
{
	public string id = string.Empty;
	public string title = string.Empty;
	// Prefab under Resources/HUD/Chronofacts.
	public string prefab = string.Empty;
	public string info = string.Empty;
	// Who made it and when.
	public string created = string.Empty;
	public string year = string.Empty;
	public string level = string.Empty;
}
