
/// <summary>
/// A helmet or other customizable from itemXML/customizables.xml: bought once, so owning it is its
/// only level.
/// </summary>
public class CustomizeItem : StoreItem
{
	public string prefabName = string.Empty;
	public string equipSlot = string.Empty;
	public string defaultWeapon = "false";
	// Not in the catalogue: every customizable is offered from the first mission
	public string unlock = "1-1";
	public bool isEquipped;
	public int maxLevel = 1;

	public CustomizeItem()
	{
		itemType = "Customizables";
	}
}
