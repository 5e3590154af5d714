/*
 * Runs one entry of a multiplayer store list. UpdateItem fills the entry's labels and sprites from
 * a store item, counts matching children of the buildings object, and shows that count against the
 * cap for the player's TM level, locking the entry once the cap is reached. A click goes to
 * CheckSale, which during two tutorial steps lets only one item index through. Otherwise CheckSale
 * compares the balance of the currency named by the currency sprite against the cost, then either
 * buys through the item store or fills a NeedMorePanel by messages. UpdateItem must run before any
 * click, because it sets currentItem.
 */
using UnityEngine;

public class MPStoreItemManager : MonoBehaviour {

	public int itemIndex;
	public MPEItemStore itemStore;

	[SerializeField] UILabel costLabel;
	[SerializeField] UISprite cTypeSprite;
	[SerializeField] UILabel buildTimeLabel;
	[SerializeField] UISprite itemSprite;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel numOwnedLabel;

	/// <summary>
	/// The RGB values 255, 242 and 77 are divided by 255 to get Unity's 0 to 1 range; UpdateItem
	/// restores this colour because locking turns the cost gray.
	/// </summary>
	private Color textColor = new Color(255f/255f, 242f/255f, 77f/255f);
	
	private MPEItemStore.MPStoreItem currentItem;
	
	GameObject needMore;

	/// <summary>
	/// When set in the inspector, Update logs currentItem's caps once and then clears the flag.
	/// </summary>
	public bool debugNumAvail = false;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		if(debugNumAvail)
		{
			Debug.Log("NumAvailable for: "+currentItem.prefabName);
			for(int i = 0; i < currentItem.numAvailByTMLevel.Length; i++)
			{
				Debug.Log(currentItem.numAvailByTMLevel[i]+" i: "+i);
			}
			debugNumAvail = false;
		}
	}
	
	public void UpdateItem(MPEItemStore.MPStoreItem item, GameObject buildings, PlayerLevelCollection playerInfo)
	{
		currentItem = item;
		costLabel.text = item.itemCost.ToString();
		cTypeSprite.spriteName = item.cType;
		cTypeSprite.MakePixelPerfect();
		buildTimeLabel.text = item.buildTime;
		itemSprite.spriteName = item.spriteName;
		nameLabel.text = item.itemName;
		numOwnedLabel.text = string.Empty;
		// The colour and collider are reset on every call, so an entry that was locked earlier
		// becomes clickable again before the new count decides.
		costLabel.color = textColor;
		collider.enabled = true;
		// Shield items return before counting, so they keep an empty owned label and are never
		// locked.
		if(item.itemName.Contains("Shield")) // because shields are weird
		{
			return;
		}
		int numOwned = 0;
		for(int i = 0; i < buildings.transform.childCount; i++)
		{
			// Three matching rules apply: Bunker_MP needs an exact name or its "(Clone)" form,
			// prefab names containing "PF" match on the part after the first '_', and all others
			// match on the part before it; for "A_B" that part is "A".
			if(item.prefabName != "Bunker_MP")
			{
				if(item.prefabName.Contains("PF"))
				{
					//strip out the "Door" part of the string as well
					if(buildings.transform.GetChild(i).name.Contains(item.prefabName.Split('_')[1]))
					{
						numOwned++;
					}
				}
				else
				{
					if(buildings.transform.GetChild(i).name.Contains(item.prefabName.Split('_')[0]))
					{	
						numOwned++;
					}
				}
			}
			else
			{
				// Instantiate appends "(Clone)" to copies, so both forms count.
				if(buildings.transform.GetChild(i).name == item.prefabName
				   || buildings.transform.GetChild(i).name == item.prefabName+"(Clone)")
				{
					numOwned++;
				}
			}
		}
		
		// TMLevel is 1-based, so level 3 reads index 2; with 2 owned and a cap of 3 the label
		// shows "2/3" and the entry stays buyable.
		numOwnedLabel.text = numOwned + "/" + item.numAvailByTMLevel[playerInfo.TMLevel-1];
		if(numOwned < item.numAvailByTMLevel[playerInfo.TMLevel-1])
		{
			return;
		}
		else
		{
			// At or above the cap the collider is disabled so OnClick stops firing, the cost turns
			// gray and the "_locked" sprite variant is shown.
			collider.enabled = false;
			costLabel.color = Color.gray;
			itemSprite.spriteName = item.spriteName+"_locked";
			return;
		}
		
	}
	
	void OnClick()
	{
		CheckSale();
	}
	
	void CheckSale()
	{
		// While the BuyHarvester step is active only index 0 is bought and advances the tutorial;
		// clicks on any other entry do nothing, and BuySniperTower works the same way for index 1.
		GameObject tutorialManager = GameObject.Find("MPTutorialManager");
		if(tutorialManager != null)
		{
			if(tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.BuyHarvester)
			{
				//only let it go through if trying to purchase Time Harvester
				if(itemIndex == 0)
				{
					itemStore.PurchaseItem(itemIndex);
					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
				}
				
				return;
			}
			else if(tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.BuySniperTower)
			{
				//only let it go through if trying to purchase Sniper Tower
				if(itemIndex == 1)
				{
					itemStore.PurchaseItem(itemIndex);
					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
				}
				
				return;
			}
		}
		
		// The currency comes from the sprite name set from item.cType, and a name matching no case
		// does nothing.
		switch(cTypeSprite.spriteName)
		{
		case "coin":
			if(ItemManager.Instance.GetGold() >= currentItem.itemCost)
			{
				itemStore.PurchaseItem(itemIndex);
			}
			else
			{
				needMore = GameObject.Find("NeedMorePanel");
				// SpawnNeedMore assigns needMore, and the panel's first child is then anchored to
				// the HUD camera.
				if(needMore == null)
				{
					SpawnNeedMore();
					needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
				}
				
				// UpdateWindow is sent last so the window redraws with the panel, currency and
				// cost already set.
				needMore.SendMessage("SetPurchasePanel", gameObject);
				needMore.SendMessage("SetCurrency", "Gold");
				needMore.SendMessage("SetItemsCost", currentItem.itemCost);
				needMore.SendMessage("UpdateWindow");
			}
			break;
		case "darkOrb":
			if(ItemManager.Instance.GetDarkMatter() >= currentItem.itemCost)
			{
				itemStore.PurchaseItem(itemIndex);
			}
			else
			{
				needMore = GameObject.Find("NeedMorePanel");
				if(needMore == null)
				{
					SpawnNeedMore();
					needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
				}
				
				needMore.SendMessage("SetPurchasePanel", gameObject);
				needMore.SendMessage("SetCurrency", "Dark Matter");
				needMore.SendMessage("SetItemsCost", currentItem.itemCost);
				needMore.SendMessage("UpdateWindow");
			}
			break;
		case "timeGem":
			if(ItemManager.Instance.GetTimeGems() >= currentItem.itemCost)
			{
				Debug.Log("Bought Item");
				// Only this branch calls SpendTimeGem before PurchaseItem; the gold and dark
				// matter branches call PurchaseItem alone.
				ItemManager.Instance.SpendTimeGem(currentItem.itemCost);
				itemStore.PurchaseItem(itemIndex);
			}
			else
			{
				needMore = GameObject.Find("NeedMorePanel");
				if(needMore == null)
				{
					//spawn prefab
					SpawnNeedMore();
					needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
				}
				
				needMore.SendMessage("SetPurchasePanel", gameObject);
				needMore.SendMessage("SetCurrency", "Time Gems");
				needMore.SendMessage("SetItemsCost", currentItem.itemCost);
				needMore.SendMessage("UpdateWindow");
			}
			break; 
		}
	}
	
	private void SpawnNeedMore()
	{
		Debug.Log("Spawned Need more");
		GameObject needMorePanel = Resources.Load("HUD/NeedMorePanel") as GameObject;					
		// The copy is parented to the HUD camera at local z -100 with unit scale.
		needMore = Instantiate(needMorePanel, Vector3.zero, Quaternion.identity) as GameObject;
		needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		needMore.transform.localPosition = new Vector3(0, 0, -100f);
		needMore.transform.localScale = Vector3.one;
		// DontRequireReceiver lets the broadcast pass even if no child handles CheckParent.
		needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		// The rename drops "(Clone)", so GameObject.Find("NeedMorePanel") finds this copy on later
		// clicks instead of spawning another.
		needMore.name = "NeedMorePanel";
		
	}
	
}
