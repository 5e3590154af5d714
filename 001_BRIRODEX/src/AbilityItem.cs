
/// <summary>
/// One level of a time guardian's ability from itemXML/abilities.xml; the levels of one ability
/// follow each other in the catalogue under the same name.
/// </summary>
public class AbilityItem : StoreItem
{
	public string prefabName = string.Empty;
	public string itemInfo = string.Empty;
	public string upgradeInfo = string.Empty;
	public string owner = string.Empty;
	public string shortName = string.Empty;
	public short tgLevel;
	public short damage;
	public short length;
	public int cooldown;
	public int quantity;
	public float radius;
	public int abilityLevel;
	// abilities.xml holds three levels of each ability
	public int maxLevel = 3;

	public AbilityItem()
	{
		itemType = "Abilities";
	}
}
