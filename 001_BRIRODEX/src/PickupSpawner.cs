using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On the MissionController object: drops items next to the squad leader as pickups, for the mission
/// store's purchases (SpawnStorePickup), the magnet offer and the tutorial's Astral Giant.
/// </summary>
public class PickupSpawner : MonoBehaviour
{
	private const float DropDistance = 3f;

	public void SpawnMagnet()
	{
		SpawnPickup("Pickups/Pickup_Magnet", ItemManager.Instance.GetMagnet(), DropDistance);
	}

	public void SpawnAstralGiant()
	{
		MissionItem astralGiant = new MissionItem("AstralGiant", "Astral Giant", 0, "astralgiant", string.Empty, "Damage");
		astralGiant.quantity = 1;
		// Dropped at the leader's feet: the tutorial keeps the squad still while it is used.
		SpawnPickup("Pickups/Pickup_AstralGiant", astralGiant, 0f);
	}

	/// <summary>
	/// Sent by the mission store with its cart; the cart is cleared afterwards, so each item is
	/// copied.
	/// </summary>
	void SpawnStorePickup(List<MissionItem> purchasedItems)
	{
		foreach (MissionItem item in purchasedItems)
		{
			MissionItem bought = new MissionItem(item.itemID, item.itemName, item.price, item.spriteName, item.itemInfo, item.itemType);
			bought.quantity = item.quantity;
			SpawnPickup("Pickups/Pickup_Store", bought, DropDistance);
		}
	}

	private void SpawnPickup(string prefabPath, MissionItem item, float dropDistance)
	{
		GameObject combat = GameObject.Find("Combat Manager");
		GameObject leader = combat != null ? combat.GetComponent<CombatManager>().getNextPlayer() : null;
		if (leader == null)
		{
			return;
		}

		Vector3 position = leader.transform.position + leader.transform.forward * dropDistance
			+ new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
		GameObject pickup = Instantiate(Resources.Load(prefabPath), position, Quaternion.identity) as GameObject;
		if (pickup.GetComponent<Pickup>() == null)
		{
			pickup.AddComponent<Pickup>();
		}
		pickup.SendMessage("SetStoreItem", item);
	}
}
