/*
 * Loads a store catalogue from an XML resource into four category lists and builds one pool of
 * item tiles, sized to the largest list, which is reused for whichever category is shown. Button
 * names reach HandleClick, which switches between the main navigation, the item grid, the
 * squad-equip panel with its own camera, and a treasures panel. Start must build the lists before
 * the tiles, because the tile count comes from the list sizes. OpenItemDisplay records the shown
 * list in activeItems, and a tile later calls PurchaseItem with its index. Shields then extend the
 * shield time, and other items spawn a building for placement and close the store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MPEItemStore : MonoBehaviour
{
	[SerializeField] private MPHUDManager hudMan;
	[SerializeField] private UIGrid itemPanel;
	[SerializeField] private UILabel goldLabel;
	[SerializeField] private UILabel dmLabel;
	[SerializeField] private UILabel tgLabel;
	[SerializeField] private GameObject storeContainer;
	[SerializeField] private GameObject mainNavButtons;
	[SerializeField] private SquadSetupManager tgEquipPanel;
	[SerializeField] private GameObject charPanel;
	[SerializeField] private Camera tgEquipCamera;
	[SerializeField] private UILabel confirmShieldLabel;
	
	private GameObject buildingsContainer;
	private PlayerLevelCollection playerStats;
	private Camera mainCamera;
	/// <summary>
	/// One list per XML section; PurchaseItem tells the categories apart by comparing activeItems
	/// against these references.
	/// </summary>
	private List<MPStoreItem> shields = new List<MPStoreItem>();
	private List<MPStoreItem> defenses = new List<MPStoreItem>();
	private List<MPStoreItem> resources = new List<MPStoreItem>();
	private List<MPStoreItem> decorations = new List<MPStoreItem>();
	private List<MPStoreItem> activeItems;
	private List<MPStoreItemManager> itemManagers = new List<MPStoreItemManager>();
	[SerializeField]
	private GameObject itemTemp;
	private bool isFreePurchase;
	private GameObject treasurePanel;

	/// <summary>
	/// One catalogue entry read from an XML item node; buildTime is kept as raw text and shown
	/// as-is.
	/// </summary>
	public class MPStoreItem
	{
		public string itemName;
		public string spriteName;
		public int itemCost;
		public string cType;
		public string buildTime;
		public int[] numAvailByTMLevel;
		public string prefabName;

		public MPStoreItem()
		{
			// Holds up to ten per-level counts, filled in document order from the level nodes;
			// levels that are not listed stay 0. Shield entries never fill it.
			numAvailByTMLevel = new int[10];
		}
	}
	// Use this for initialization
	void Start ()
	{
		buildingsContainer = GameObject.Find("Buildings");
		playerStats = GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>();
		mainCamera = Camera.main;
		CreateItemList();
		CreateItemManagers();
		// Both category lists and tiles exist before the panels are hidden in the coroutine's
		// first step.
		StartCoroutine(WaitForFrame());
	}

	IEnumerator WaitForFrame()
	{
		tgEquipPanel.gameObject.SetActive(false);
		storeContainer.gameObject.SetActive(false);
		// Camera.main is read again after this frame ends, replacing the value cached in Start;
		// OpenMainNav and ShowTGEquip toggle that camera.
		yield return new WaitForEndOfFrame();
		mainCamera = Camera.main;
	}

	void CreateItemList()
	{
		XmlDocument doc = new XmlDocument();

		TextAsset textAsset = (TextAsset)Resources.Load("itemXML/mpEditorStore", typeof(TextAsset));
		doc.LoadXml(textAsset.text);

		// Only the first shields element is used; shield items are parsed here without prefabName
		// or numAvailable, unlike the other three sections.
		XmlNodeList itemList = doc.GetElementsByTagName("shields")[0].SelectNodes("item");

		foreach (XmlNode node in itemList)
		{
			MPStoreItem tempItem = new MPStoreItem();
			tempItem.itemName = node.SelectSingleNode("itemName").InnerText;
			tempItem.spriteName = node.SelectSingleNode("spriteName").InnerText;
			// int.Parse throws FormatException when the cost text is not a plain integer, which
			// aborts the loading of the remaining sections.
			tempItem.itemCost = int.Parse(node.SelectSingleNode("cost").InnerText);
			tempItem.cType = node.SelectSingleNode("cType").InnerText;
			tempItem.buildTime = node.SelectSingleNode("buildTime").InnerText;
			shields.Add(tempItem);
		}

		XmlNodeList itemList2 = doc.GetElementsByTagName("defenses")[0].SelectNodes("item");

		defenses = CreateStoreItemList(itemList2);

		XmlNodeList itemList3 = doc.GetElementsByTagName("resources")[0].SelectNodes("item");

		resources = CreateStoreItemList (itemList3);

		XmlNodeList itemList4 = doc.GetElementsByTagName ("decorations") [0].SelectNodes ("item");

		decorations = CreateStoreItemList(itemList4);
	}

	List<MPStoreItem> CreateStoreItemList(XmlNodeList items)
	{
		List<MPStoreItem> returnList = new List<MPStoreItem>();
		
		foreach (XmlNode node in items)
		{
			// tempInt is the next array slot; a fourth level node lands in numAvailByTMLevel[3].
			int tempInt = 0;
			MPStoreItem tempItem = new MPStoreItem();
			tempItem.itemName = node.SelectSingleNode("itemName").InnerText;
			tempItem.spriteName = node.SelectSingleNode("spriteName").InnerText;
			tempItem.itemCost = int.Parse(node.SelectSingleNode("cost").InnerText);
			tempItem.cType = node.SelectSingleNode("cType").InnerText;
			tempItem.buildTime = node.SelectSingleNode("buildTime").InnerText;
			tempItem.prefabName = node.SelectSingleNode("prefabName").InnerText;
			
			foreach (XmlNode levelNode in node.SelectSingleNode("numAvailable").SelectNodes("level"))
			{
				tempItem.numAvailByTMLevel[tempInt] = int.Parse(levelNode.InnerText);
				tempInt++;
			}
			returnList.Add(tempItem);
		}
		return returnList;
	}
	
	void OnEnable()
	{
		// Refreshes the labels each time this object is re-enabled, for example when OpenTreasures
		// has hidden it and it is later shown again.
		UpdateCurrency();
	}
	
	public void UpdateCurrency()
	{
		goldLabel.text = ItemManager.Instance.GetGold().ToString();
		dmLabel.text = ItemManager.Instance.GetDarkMatter().ToString();
		tgLabel.text = ItemManager.Instance.GetTimeGems().ToString();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void OpenStore()
	{
		OpenMainNav();
	}

	void CreateItemManagers()
	{
		// The tile count is the largest category size. With 3 shields, 8 defenses, 5 resources and
		// 12 decorations, 12 tiles are made.
		int startInt = shields.Count;
		if (defenses.Count > startInt)
		{
			startInt = defenses.Count;
		}
		if (resources.Count > startInt)
		{
			startInt = resources.Count;
		}
		if (decorations.Count > startInt)
		{
			startInt = decorations.Count;
		}
		for (int i = 0; i < startInt; i++)
		{
			GameObject tempGO = Instantiate(itemTemp, Vector3.zero, Quaternion.identity) as GameObject;
			Transform tempTransform = tempGO.transform;
			tempTransform.parent = itemPanel.transform;
			tempTransform.localPosition = Vector3.zero;
			tempTransform.localScale = Vector3.one;
			// DontRequireReceiver lets the tile prefab omit a CheckParent handler without logging
			// an error.
			tempGO.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			// The MPStoreItemManager sits on the tile's first child, so OpenItemDisplay shows and
			// hides tiles through transform.parent.
			itemManagers.Add(tempGO.transform.GetChild(0).GetComponent<MPStoreItemManager>());
		}
	}

	void PopulateItemPanel(int numItems)
	{
		// Integer division: 7 items gives 3 per line.
		itemPanel.maxPerLine = numItems / 2;
	}

	void HandleClick(string buttonName)
	{
		GameObject go = GameObject.Find("MPTutorialManager");
		
		if (go != null)
		{
			// During the BuySniperTower or BuyHarvester tutorial steps, every button press only
			// sets isFreePurchase and returns, so none of the navigation below runs.
			if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.BuySniperTower)
			{
				isFreePurchase = true;
				if (buttonName == "Shop")
				{
					return;
				}
				return;
			}
			else if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.BuyHarvester)
			{
				isFreePurchase = true;
				return;
			}
		}
		
		// Names must match exactly; an unknown name does nothing.
		switch (buttonName)
		{
		case "Defenses":
			OpenItemDisplay(defenses);
			break;
		case "Decorations":
			OpenItemDisplay(decorations);
			break;
		case "Treasures":
			OpenTreasures();
			break;
		case "Shield":
			ShowShields();
			break;
		case "TimeGuardians":
			ShowTGEquip();
			break;
		case "Resources":
			OpenItemDisplay(resources);
			break;
		
		//Close
		case "Close":
			// Close steps back one level: from the main navigation it leaves the store, and from
			// an item list it returns to the navigation.
			if (mainNavButtons.activeSelf)
			{
				CloseStore();
			}
			else
			{
				OpenMainNav();
			}
			break;
		//Close Shield Confirm
		case "CloseShieldConfirm":
			confirmShieldLabel.transform.parent.gameObject.SetActive(false);
			itemPanel.gameObject.SetActive(true);
			break;
		}
	}


	void CloseStore()
	{
		hudMan.gameObject.SetActive(true);
		storeContainer.SetActive(false);

		tgEquipPanel.gameObject.SetActive(false);

		// The HUD is refreshed here because purchases made in the store may have changed the
		// currency and player info it shows.
		hudMan.UpdateCurrency();
		hudMan.UpdatePlayerInfo();
	}

	public void OpenTreasures()
	{
		
		// Treasures open only while the HUD is hidden, that is, while the store UI is in use.
		if (hudMan.gameObject.activeSelf)
		{
			return;
		}
		
		// The panel is built on the first call and reused afterwards. In both cases this store
		// hides itself and passes itself to the panel through SetReturnUI.
		if (treasurePanel != null)
		{
			gameObject.SetActive(false);
			treasurePanel.SetActive(true);
			treasurePanel.SendMessage("SetReturnUI", gameObject);

		}
		else
		{
			GameObject uiCamPrefab = GameObject.FindGameObjectWithTag("HUDCamera");
			GameObject newPanel = Resources.Load("HUD/TreasuresPanel") as GameObject;
			treasurePanel = Instantiate(newPanel, Vector3.zero, Quaternion.identity) as GameObject;
			treasurePanel.gameObject.name = "TreasuresPanel";
			treasurePanel.transform.parent = uiCamPrefab.transform;
			treasurePanel.transform.localScale = Vector3.one;
			// The instantiated panel's anchor and stretch components are pointed at the camera of
			// the HUDCamera-tagged object it is parented under.
			treasurePanel.GetComponentInChildren<UIAnchor>().uiCamera = uiCamPrefab.camera;
			treasurePanel.GetComponentInChildren<UIStretch>().uiCamera = uiCamPrefab.camera;
			treasurePanel.SetActive(false);
			treasurePanel.SetActive(true);
			treasurePanel.SendMessage("SetReturnUI", gameObject);
			gameObject.SetActive(false);
		}
	}
	
	void OpenItemDisplay(List<MPStoreItem> items)
	{
		for (int i = 0; i < itemManagers.Count; i++)
		{
			// Tiles beyond the list length are hidden. Each tile still gets its index and a
			// reference to this store so a click can call PurchaseItem(index).
			if (i < items.Count)
			{
				itemManagers[i].transform.parent.gameObject.SetActive(true);
				itemManagers[i].UpdateItem(items[i], buildingsContainer, playerStats);
			}
			else
			{
				itemManagers[i].transform.parent.gameObject.SetActive(false);
			}
			
			itemManagers[i].itemIndex = i;
			itemManagers[i].itemStore = this;
		}
		
		itemPanel.gameObject.SetActive(true);
		itemPanel.Reposition();
		mainNavButtons.gameObject.SetActive(false);
		// activeItems must be set here, because PurchaseItem uses it both to pick the category and
		// to index the chosen item.
		activeItems = items;
		itemTemp.gameObject.SetActive(false);
	}

	void ShowShields()
	{
		mainNavButtons.gameObject.SetActive(false);
		itemPanel.gameObject.SetActive(true);
		OpenItemDisplay(shields);
	}

	public void OpenToDefenses()
	{
		storeContainer.gameObject.SetActive(true);
		// OpenMainNav runs first to restore the main camera and hide the equip panel.
		// OpenItemDisplay then hides the navigation buttons it just showed.
		OpenMainNav();
		OpenItemDisplay(defenses);
	}
	public void OpenToResources()
	{
		storeContainer.gameObject.SetActive(true);
		OpenMainNav();
		OpenItemDisplay(resources);
	}
	public void OpenToShieldsStore()
	{
		storeContainer.gameObject.SetActive(true);
		ShowShields();
	}

	public void OpenMainNav()
	{
		//closes the SetupTG panel if it is open.
		tgEquipPanel.gameObject.SetActive(false);
		// The equip camera's parent and the main camera are switched together; ShowTGEquip does
		// the reverse.
		tgEquipCamera.transform.parent.gameObject.SetActive(false);
		mainCamera.enabled = true;

		storeContainer.SetActive(true);
		itemPanel.gameObject.SetActive(false);
		mainNavButtons.gameObject.SetActive(true);
		
		UpdateCurrency();
	}

	void ShowTGEquip()
	{
		tgEquipPanel.gameObject.SetActive(true);
		tgEquipPanel.SendMessage("AnimateIn", charPanel.transform);
		tgEquipCamera.transform.parent.gameObject.SetActive(true);
		mainCamera.enabled = false;
		storeContainer.SetActive(false);
	}
	
	public void PurchaseItem(int index)
	{
		// Compared by reference, so only the exact shields list counts as a shield purchase.
		if (activeItems == shields)
		{
			ServerController controller = GameObject.Find("ServerController").GetComponent<ServerController>();
			DateTime newTime = DateTime.UtcNow.AddDays(1);
			// An active shield is extended from its current end time rather than from now. With 10
			// hours left, index 1 ends 2 days and 10 hours from now.
			if (controller.isShielded)
			{
				if (index == 0)
				{
					newTime = controller.shieldEndTime.AddDays(1);
					FlurryBinding.logEvent("Purchase: Shield 1 Day", false);
					GA.API.Design.NewEvent("Purchase: Shield 1 Day");
				}
				else if (index == 1)
				{
					newTime = controller.shieldEndTime.AddDays(2);
					FlurryBinding.logEvent("Purchase: Shield 2 Days", false);
					GA.API.Design.NewEvent("Purchase: Shield 2 Days");
				}
				else if (index == 2)
				{
					newTime = controller.shieldEndTime.AddDays(7);
					FlurryBinding.logEvent("Purchase: Shield 7 Days", false);
					GA.API.Design.NewEvent("Purchase: Shield 7 Days");
				}
			}
			else
			{
				if (index == 0)
				{
					newTime = DateTime.UtcNow.AddDays(1);
					FlurryBinding.logEvent("Purchase: Shield 1 Day", false);GA.API.Design.NewEvent("Purchase: Shield 1 Day");
				}
				else if (index == 1)
				{
					newTime = DateTime.UtcNow.AddDays(2);
					FlurryBinding.logEvent("Purchase: Shield 2 Days", false);GA.API.Design.NewEvent("Purchase: Shield 2 Days");
				}
				else if (index == 2)
				{
					newTime = DateTime.UtcNow.AddDays(7);
					FlurryBinding.logEvent("Purchase: Shield 7 Days", false);GA.API.Design.NewEvent("Purchase: Shield 7 Days");
				}
			}
			
			// Shields are not placed in the world; the confirm box shows the chosen shield's
			// buildTime text in place of the item grid.
			controller.ReportShieldActive(true, newTime);
			confirmShieldLabel.transform.parent.gameObject.SetActive(true);
			confirmShieldLabel.text = shields[index].buildTime;
			itemPanel.gameObject.SetActive(false);
		}
		else
		{
			// Other categories spawn the prefab named by prefabName from the Destructible
			// Buildings resources and hand it to the HUD's selection handler for placement.
			MPEController.instance.isPlacingStoreItem = true;
			hudMan.gameObject.SetActive(true);
			hudMan.selectedHandler.gameObject.SetActive(true);
			Debug.Log("Setting Selected Options On");
			
			FlurryBinding.logEvent("Purchase: " + activeItems[index].itemName, false);
			GA.API.Design.NewEvent("Purchase: " + activeItems[index].itemName);
			
			GameObject temp = Instantiate(Resources.Load("Destructible Buildings/" + activeItems[index].prefabName)) as GameObject;
			bool works = MPEStoreObjectRef.instance.PlaceNewBuilding(temp.GetComponent<MPEStructureItem>());
			// The last argument passed to SetNewBuildingCost is true only for decorations.
			if (activeItems != decorations)
			{
				hudMan.selectedHandler.SetNewBuildingCost(activeItems[index].itemCost, activeItems[index].cType, false);
			}
			else
			{
				hudMan.selectedHandler.SetNewBuildingCost(activeItems[index].itemCost, activeItems[index].cType, true);
			}
			
			hudMan.selectedHandler.ShowPlacementOptions();
			hudMan.selectedHandler.SetPrivateSelected(temp.GetComponent<MPEObject>());
			
			//Place Building here and allow user to move it around. Once done close UI.
			CloseStore();
		}

		// Runs on both purchase paths.
		UpdateCurrency();
	}
}
