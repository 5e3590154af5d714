/*
 * Runs the in-mission store. On wake it builds the store catalog through ItemManager, hands side
 * arms and boosts to two MissionStorePanelManager lists, and refreshes the HUD currency. Button
 * presses arrive in HandleClick by name. AddItemToBuy gathers chosen items into purchasedItems by
 * raising each item's quantity, and UpdateTotal turns that list into a dark matter total and a
 * gold total. On Buy, CheckSale either spends both currencies or opens a need-more panel, and a
 * successful sale awards the items and closes the store. In Level 1-1 with a tutorial present, the
 * current tutorial step can block or advance these actions.
 */
using UnityEngine;
using System.Collections.Generic;


public class MissionStoreManager : MonoBehaviour 
{
	public GameObject debugPanel;
	public GameObject abilityPanel;
	public GameObject purchaseWindow;
    public GameObject[] mainNav;
    public UILabel totalDMLabel;
    public UILabel totalGoldLabel;
    /// <summary>
    /// Sum of price times quantity over pending non-boost items, rebuilt from scratch by
    /// UpdateTotal and checked against dark matter in CheckSale.
    /// </summary>
    private int totalDMCost;
    /// <summary>
    /// The same sum for pending boost items, which are charged in gold.
    /// </summary>
    private int totalGoldCost;
    public GameObject _abortButton;
    public TreasuresStore treasuresPanel;
    public GameObject infoWindow;
    public UILabel itemInfoLabel;
    public GameObject purchaseContainer;
    /// <summary>
    /// Found by name, or created by SpawnNeedMore, when a sale is short of currency.
    /// </summary>
    private GameObject needMore;
    public UIFont fontForLabels;
    public MissionStorePanelManager weaponsList;
    public MissionStorePanelManager powerupsList;
    /// <summary>
    /// Pending basket: AddItemToBuy keeps one entry per itemName, and the entry's own quantity
    /// field holds the count.
    /// </summary>
    public List<MissionItem> purchasedItems = new List<MissionItem>();


	void Awake()
	{
        // In the multiplayer level the abort button is removed; the null check covers an
        // unassigned reference.
        if (Application.loadedLevelName == "MP Level 1")
        {
            if (_abortButton != null)
                Destroy(_abortButton);
        }

        // Treasures show on the HUD while the store is open and are hidden again in CloseStore.
        GameObject.Find("HUD").GetComponent<HUDManager>().ToggleTreasures(true);

        // Tutorial: hide treasures
        if (Application.loadedLevelName == "Level 1-1" && GameObject.FindGameObjectWithTag("Tutorial") != null)
        {
            GameObject.Find("HUD").GetComponent<HUDManager>().ToggleTreasures(false);
        }

        // These Find results replace any references assigned in the Inspector; Find returns null
        // when the object is missing or inactive.
        debugPanel = GameObject.Find("DebugPanel");
		abilityPanel = GameObject.Find("AbilityPanel");

		// The store items must exist before the side arm and boost lists are read from
		// ItemManager.
		ItemManager.Instance.CreateMissionStoreItems();
		
		List<MissionItem> sideArms = ItemManager.Instance.GetSideArms();
        weaponsList.SetCatalog(sideArms);
		
        List<MissionItem> boosts = ItemManager.Instance.GetBoosts();
        powerupsList.SetCatalog(boosts);

        UpdateCurrency();
	}
	/// <summary>
	/// Receives the name of the pressed button; names not listed fall through the switch and do
	/// nothing.
	/// </summary>
	void HandleClick( string name ) {
        switch(name) {
            case "Back":
            // In the tutorial level, Back advances the tutorial on a CloseStore step and is
            // ignored on a PurchaseGrenade or AddGrenade step, so the store stays open during
            // those two steps.
            if (Application.loadedLevelName == "Level 1-1")
            {
                GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
                if (tut != null)
                {
                    TutorialManager managerTut = tut.GetComponent<TutorialManager>();
                    if (managerTut != null)
                    {
                        if (managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.CloseStore)
                        {
                            managerTut.NextPage();
                        }
                       else if(managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PurchaseGrenade)
                        {
                            // Do nothing
                            return;
                        }

                       else if(managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.AddGrenade)
                        {
                            return;
                        }
                    }
                }
            }


            // Reached in every other case, including Level 1-1 when no tutorial object exists.
            CloseStore();

                
                break;
            case "Close":
                
                ClosePanel();

                break;
            case "Buy":
              
                // Buying with an empty basket does nothing.
                if (purchasedItems.Count > 0)
                {
                    CheckSale();

                }

                break;
            case "Store":
               
               OpenTreasures();
                break;
            case "Support":

                // Cancel support email dialogue during tutorial
                if (Application.loadedLevelName == "Level 1-1")
                {
                    GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
                    if (tut != null)
                    {
                        TutorialManager managerTut = tut.GetComponent<TutorialManager>();
                        if (managerTut != null)
                        {
                            if (managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.CloseStore)
                            {
                                // Do absolutely nothing
                                return;
                            }

                            if (managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PurchaseGrenade)
                            {
                                // Do absolutely nothing
                                return;
                            }

                            if (managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.AddGrenade)
                            {
                                // Do absolutely nothing
                                return;
                            }

                          
                            
                        }
                    }
                }            
                
                OpenSupportEmail();
                break;
        }

	}

    /// <summary>
    /// Opens the device email composer with the device's unique identifier and an app label in the
    /// body.
    /// </summary>
    void OpenSupportEmail()
    {
        EtceteraAndroid.showEmailComposer("info@garnofen.com", "Customer Support", "User ID: " + SystemInfo.deviceUniqueIdentifier + "\nVersion: 2.0.1 ANDROID\n", true);
    }

	public void OpenTreasures()
	{
		Debug.Log ("Opening Treasures");
		
		// GameObject.Find only returns active objects, so this skips activation when a treasures
		// panel is already showing.
		if(GameObject.Find("TreasuresPanel") != null)
		{
			return;	
		}
		
		treasuresPanel.gameObject.SetActive(true);
		
		
	}
	
	/// <summary>
	/// Pending quantities are reset and totals zeroed before the object goes away; Destroy only
	/// takes effect at the end of the frame, so the tutorial check and the asset unload below still
	/// run.
	/// </summary>
	void CloseStore()
	{
        weaponsList.UpdateStoreItems();
        powerupsList.UpdateStoreItems();
		ClearPurchaseItems();
        UpdateTotal();

        // Sets game time back to normal speed; enemies and camera following are switched back on
        // next.
        Time.timeScale = 1f;

        GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
        Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(false);
        // Every component under the parent that has an UpdateCurrency method refreshes; a missing
        // receiver is not an error.
        transform.parent.BroadcastMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);

        purchasedItems.Clear();

        GameObject.Find("HUD").GetComponent<HUDManager>().ToggleTreasures(false);

		// Prevent memory leak from store; unload attached textures.

		UISprite[] uiSprites = gameObject.GetComponentsInChildren<UISprite>();
		
		// Clearing each sprite's atlas before destroying it drops this store's references, so the
		// later UnloadUnusedAssets can free textures nothing else holds.
		for( int i = 0; i < uiSprites.Length; i++ )
		{
			uiSprites[i].atlas = null;
			Destroy(uiSprites[i]);
		}


         // In the tutorial level, TerrainInput.ToggleInput(false) is called only while the
         // tutorial's level is not finished.
         if (Application.loadedLevelName == "Level 1-1")
                {
                    GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
        
                    if(tut != null)
                    {
                    // Re-enable input if this is the end of the tutorial
                    if(!tut.GetComponent<TutorialManager>().FinishedLevel())
                    {
                        Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
                    }                    
                }
            }
        
        Destroy(gameObject);

        Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Zeroes each pending item's quantity before emptying the list, so a later AddItemToBuy counts
	/// that item from 0 again.
	/// </summary>
	void ClearPurchaseItems()
	{
        foreach (MissionItem item in purchasedItems)
        {
            item.quantity = 0;
        }

        purchasedItems.Clear(); // Clear previously purchased items
	}
	
	/// <summary>
	/// Returns from the item info view to the main navigation.
	/// </summary>
	void ClosePanel()
	{
        ToggleMainNav(true);


		infoWindow.SetActive(false);
	}

    // Update items in the menu in case the player has bought an item and left 
    public void UpdateItems()
    {
        // Workaround to fix UIStretch not resizing sprites
        UIStretch[] uiStretches = gameObject.GetComponentsInChildren<UIStretch>();

        // Switching each UIStretch off and on runs its disable and enable handlers; afterwards the
        // slots in both lists redraw.
        foreach (UIStretch stretch in uiStretches)
        {
            stretch.enabled = false;
            stretch.enabled = true;
        }
       
        weaponsList.UpdateStoreItems();
        powerupsList.UpdateStoreItems();
    }

    // Add an item to purchase
    public void AddItemToBuy(MissionItem item, int index)
    {
        // Items match by itemName. For example, adding a grenade from slot 2 twice gives one entry
        // with quantity 2, and slot 2 redraws each time. Every branch ends the same way: raise
        // quantity, recompute totals, and redraw the slot at index in the boost list or the
        // weapons list, so index must be valid for that list's storeSlots.
        if (purchasedItems.Count > 0)
        {
            foreach (MissionItem mi in purchasedItems)
            {
                if (mi.itemName == item.itemName)
                {
                    mi.quantity++;

                    UpdateTotal();

                    if (item.itemType == "boost")
                    {
                        powerupsList.storeSlots[index].UpdateItem();
                    }
                    else
                    {
                        weaponsList.storeSlots[index].UpdateItem();
                    }

                    // Stops at the first match so the item is not also appended below.
                    return;
                }
            }
        }
        else
        {
            item.quantity++;
            purchasedItems.Add(item);
            UpdateTotal();

            if (item.itemType == "boost")
            {
                powerupsList.storeSlots[index].UpdateItem();
            }
            else
            {
                weaponsList.storeSlots[index].UpdateItem();
            }

            return;
        }

        // Reached only when the basket is non-empty and no entry shares the name.
        item.quantity++;
        purchasedItems.Add(item);
        UpdateTotal();

        if (item.itemType == "boost")
        {
            powerupsList.storeSlots[index].UpdateItem();
        }
        else
        {
            weaponsList.storeSlots[index].UpdateItem();
        }
    }

    void ToggleMainNav(bool state)
    {
        foreach(GameObject nav in mainNav)
        {
            nav.SetActive(state);
        }
    }

    /// <summary>
    /// Totals are rebuilt from the whole basket on every call. For example, a boost priced 50 with
    /// quantity 2 and a side arm priced 30 with quantity 1 give gold 100 and dark matter 30.
    /// </summary>
    void UpdateTotal()
    {
        totalGoldCost = 0;
        totalDMCost = 0;

        foreach (MissionItem item in purchasedItems)
        {
            Debug.Log(item.itemName + " | " + item.itemType);
            // The cast to int drops any fractional part of the product.
            int cost = (int)(item.price * item.quantity);

            if (item.itemType == "boost")
            {
                totalGoldCost += cost;
            }
            else
            {
                totalDMCost += cost;
            }
        }

        totalDMLabel.text = totalDMCost.ToString();
        totalGoldLabel.text = totalGoldCost.ToString();

    }

    void CheckSale()
    {
        // Refreshes the HUD first. The purchase goes through only if both totals are affordable,
        // and then both currencies are spent together.
        UpdateCurrency();

        if (ItemManager.Instance.GetDarkMatter() >= totalDMCost && ItemManager.Instance.GetGold() >= totalGoldCost)
        {
            ItemManager.Instance.SpendDarkMatter(totalDMCost);
            ItemManager.Instance.SpendGold(totalGoldCost);

            UpdateCurrency();

            // AwardItems ends by calling CloseStore, so the store object is already marked for
            // destruction when the tutorial check below runs.
            AwardItems();



            if (Application.loadedLevelName == "Level 1-1")
            {
                GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
        
                if(tut != null)
                {
                    TutorialManager managerTut = tut.GetComponent<TutorialManager>();
        
                        if(managerTut != null)
                        {
                            if(managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PurchaseGrenade)
                            {
                                managerTut.NextPage();
                            }
                           
                        }
                }
            }


        }
        else
        {
            Debug.Log("Checking values " + Time.time);
            // When both currencies are short, only the dark matter panel is shown, because of the
            // else-if.
            if (ItemManager.Instance.GetDarkMatter() < totalDMCost)
            {
                Debug.Log("Not enough Dark Matter");

                // An existing panel is reused; otherwise SpawnNeedMore creates one and assigns
                // needMore.
                needMore = GameObject.Find("NeedMorePanel");


                if (needMore == null)
                {
                    SpawnNeedMore();
                }
                // The panel receives this store object, the currency name and the total cost, and
                // is then told to redraw. Each SendMessage here logs an error if no component
                // handles it.
                needMore.SendMessage("SetPurchasePanel", gameObject);
                needMore.SendMessage("SetCurrency", "Dark Matter");
                needMore.SendMessage("SetItemsCost", totalDMCost);
                needMore.SendMessage("UpdateWindow");
            }
            else if (ItemManager.Instance.GetGold() < totalGoldCost)
            {
                Debug.Log("Not enough Time Gems");

                needMore = GameObject.Find("NeedMorePanel");
                if (needMore == null)
                {
                    SpawnNeedMore();
                }

                needMore.SendMessage("SetPurchasePanel", gameObject);
                needMore.SendMessage("SetCurrency", "Gold");
                needMore.SendMessage("SetItemsCost", totalGoldCost);
                needMore.SendMessage("UpdateWindow");
               
            }
        }

    }

    /// <summary>
    /// The basket goes to the mission controller before ClearPurchaseItems zeroes the quantities.
    /// SendMessage is synchronous, so the receiver sees the purchased counts.
    /// </summary>
    void AwardItems()
    {
        // Spawn packages for purchased items
        GameManager.Instance.m_MissionController.SendMessage("SpawnStorePickup", purchasedItems, SendMessageOptions.DontRequireReceiver);

        // Logs each purchase with its quantity to one analytics service and by name to another;
        // both branches log the same events.
        foreach (MissionItem item in purchasedItems)
        {
            int cost = (int)(item.price * item.quantity);

            if (item.itemType == "boost")
            {
                GA.API.Design.NewEvent("Purchase: " + item.itemName + ": " + item.quantity);

                FlurryBinding.logEvent("Purchase: " + item.itemName);
            }
            else
            {
                GA.API.Design.NewEvent("Purchase: " + item.itemName + ": " + item.quantity);

                FlurryBinding.logEvent("Purchase: " + item.itemName);
            }
        }


        ClearPurchaseItems();
        ClosePanel();
        CloseStore();
    }
    void SpawnNeedMore()
    {
        // Loads the panel prefab from Resources and parents it to the HUD camera at unit scale. It
        // is renamed without the clone suffix so the GameObject.Find in CheckSale can locate it on
        // later shortfalls.
        GameObject needMorePrefab = Resources.Load("HUD/NeedMorePanel") as GameObject;

        needMore = Instantiate(needMorePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        needMore.transform.localScale = Vector3.one;
        needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

        needMore.name = "NeedMorePanel";
    }

    // Info panel
    public void OpenInfoScreen(MissionItem item)
    {
        infoWindow.SetActive(true);
        itemInfoLabel.text = item.itemInfo;
    }
    #region Currency

    /// <summary>
    /// Asks the HUD object to refresh its currency display; if no HUD object exists, Find returns
    /// null and this call throws.
    /// </summary>
    public void UpdateCurrency()
    {
        GameObject.Find("HUD").SendMessage("UpdateCurrency");
    }
    

    #endregion

}
