using UnityEngine;

/// <summary>
/// Collects a dropped pickup when a squad member comes close: dark matter (with Antimatter), gold
/// (with GoldCoin), a time gem, an item bought in the mission store (given by PickupSpawner), or a
/// collectible named by its id (Chrono_, Scroll_, Artifact_).
/// N1 to N3 are the companions in slots 1 to 3; the leader is asked from the Combat Manager.
/// </summary>
public class Pickup : MonoBehaviour
{
	public int pickupValue;
	public GameObject N1;
	public GameObject N2;
	public GameObject N3;

	private const float CollectDistance = 2f;
	private CombatManager m_Combat;
	private MissionItem m_StoreItem;

	void Update()
	{
		if (m_Combat == null)
		{
			GameObject combat = GameObject.Find("Combat Manager");
			if (combat == null)
			{
				return;
			}
			m_Combat = combat.GetComponent<CombatManager>();
		}
		if (IsNear(m_Combat.getNextPlayer()) || IsNear(N1) || IsNear(N2) || IsNear(N3))
		{
			Collect();
		}
	}

	private bool IsNear(GameObject squadMember)
	{
		return squadMember != null && squadMember.activeSelf && Vector3.Distance(squadMember.transform.position, transform.position) <= CollectDistance;
	}

	/// <summary>
	/// Sent by PickupSpawner to a pickup carrying a bought item.
	/// </summary>
	void SetStoreItem(MissionItem item)
	{
		m_StoreItem = item;
	}

	private void Collect()
	{
		bool pooled = GetComponent<Antimatter>() != null || GetComponent<GoldCoin>() != null;

		if (m_StoreItem != null)
		{
			GiveStoreItem();
		}
		else if (GetComponent<Antimatter>() != null)
		{
			ItemManager.Instance.AddDarkMatter(pickupValue);
		}
		else if (GetComponent<GoldCoin>() != null)
		{
			ItemManager.Instance.AddGold(pickupValue);
		}
		else if (gameObject.name.Contains("TimeGem"))
		{
			ItemManager.Instance.AddTimeGems(pickupValue > 0 ? pickupValue : 1);
			GameObject tutorial = GameObject.FindGameObjectWithTag("Tutorial");
			if (tutorial != null && tutorial.GetComponent<TutorialManager>().GetCurrentStep().m_Action == TutorialStep.TutorialAction.PickUpGem)
			{
				tutorial.GetComponent<TutorialManager>().NextPage();
			}
		}
		else if (gameObject.name.StartsWith("Chrono_"))
		{
			FindCollectible("ChronoFactPanel");
		}
		else if (gameObject.name.StartsWith("Scroll_"))
		{
			FindCollectible("NinjaScroll");
		}
		else if (gameObject.name.StartsWith("Artifact_"))
		{
			FindCollectible("ArtifactPanel");
		}

		m_Combat.ReportPickup(gameObject);
		m_Combat.CheckPickups();
		GameObject hud = GameObject.Find("HUD");
		if (hud != null)
		{
			hud.SendMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
		}

		// Dark matter and gold go back to the Combat Manager's pools.
		if (pooled)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A collectible placed in the level is named by its id: it is saved as found and its popup
	/// (a HUD prefab) opens on the HUD camera, pausing the mission until closed.
	/// </summary>
	private void FindCollectible(string popupName)
	{
		ItemManager.Instance.AddCollectible(gameObject.name);
		GameObject popup = Instantiate(Resources.Load("HUD/" + popupName), Vector3.zero, Quaternion.identity) as GameObject;
		popup.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		popup.transform.localScale = Vector3.one;
		popup.SendMessage("UpdateCollectible", gameObject.name);
	}

	/// <summary>
	/// Boosts take effect at once; side arms go to the side-arm bar.
	/// </summary>
	private void GiveStoreItem()
	{
		if (m_StoreItem.itemName.Contains("Magnet"))
		{
			PlayerPrefs.SetInt("Magnet", 1);
			PlayerPrefs.Save();
			m_Combat.SetMagnet();
		}
		else if (m_StoreItem.itemName.Contains("Double"))
		{
			m_Combat.EnableDoubleRewards();
		}
		else if (m_StoreItem.itemName.Contains("Armor"))
		{
			m_Combat.AddArmor();
		}
		else if (m_StoreItem.itemName.Contains("Accura"))
		{
			m_Combat.MakeWeaponsAccurate();
		}
		else if (m_StoreItem.itemName.Contains("Speed"))
		{
			m_Combat.SpeedBoost();
		}
		else
		{
			foreach (Object found in FindObjectsOfType(typeof(SideArmManager)))
			{
				((SideArmManager)found).IncreaseSideArmUses(m_StoreItem.itemName, System.Math.Max(1, m_StoreItem.quantity));
			}
		}
	}
}
