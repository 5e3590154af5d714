
/// <summary>
/// A side arm or boost of the in-mission shop, from itemXML/missionStoreItems.xml; quantity is how
/// many are in the cart, numUses how many the squad holds.
/// </summary>
public class MissionItem
{
	public string itemID = string.Empty;
	public string itemName = string.Empty;
	public string spriteName = string.Empty;
	public string itemInfo = string.Empty;
	public string itemType = string.Empty;
	public int price;
	public int quantity;
	public int numUses;
	public bool isOwned;

	public MissionItem()
	{
	}

	public MissionItem(string id, string name, int cost, string sprite, string info, string type)
	{
		itemID = id;
		itemName = name;
		price = cost;
		spriteName = sprite;
		itemInfo = info;
		itemType = type;
	}
}
