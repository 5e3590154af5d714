/// <summary>
/// An artifact found in a mission, from itemXML/collectibles.xml; found once its id is a
/// PlayerPrefs key.
/// </summary>
public class Artifact
{
	public string id = string.Empty;
	public string title = string.Empty;
	// Prefab under Resources/HUD/artifacts.
	public string prefab = string.Empty;
	public string level = string.Empty;
}
