/*
 * Drives the menu of action buttons for the selected map object in base-building mode. Setting
 * SelectedObject reads the object's UpgradeStatCollection, BuildingProduction and MPEObstacle
 * components into fields and shows only the buttons that fit its state. HandleClick then
 * dispatches on the part of the button name after the underscore. Paid actions set cost and cType
 * and go through CheckSale, which spends gold, dark matter or time gems when the balance allows
 * and otherwise opens a shared need-more panel. CheckFreeSale applies the same effects without a
 * balance check. While a tutorial manager exists, some tutorial steps let only one expected button
 * act.
 */
using UnityEngine;
using System.Collections;

public class MPESelectedUI : MonoBehaviour {
	/// <summary>
	/// Price of the pending purchase. SetNewBuildingCost sets it, the Remove case takes it from the
	/// obstacle, and CheckSale recomputes it for time-gem actions.
	/// </summary>
	public int cost;
    [SerializeField]
    private MPHUDManager hudMan;
	[SerializeField]
	private GameObject boost;
	[SerializeField]
	private GameObject info;
	[SerializeField]
	private GameObject upgrade;
	[SerializeField]
	private GameObject cancel;
    [SerializeField]
    private GameObject finishNow;
    [SerializeField]
    private GameObject collect;
    [SerializeField]
    private GameObject confirm;
    [SerializeField]
    private GameObject remove;
    /// <summary>
    /// Parent of the action buttons. DisableAllButtons hides every child, and Reposition lays out
    /// whichever buttons are still active.
    /// </summary>
    [SerializeField]
	private UIGrid uiGrid;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel upgradeCostLabel;
	[SerializeField]
	private UISprite upgradeCTypeSprite;
	[SerializeField]
	private UISprite collectTypeSprite;
	[SerializeField]
	private UILabel finishCostLabel;
    [SerializeField]
    private UILabel boostCostLabel;
    [SerializeField]
    private UISprite removeCTypeSprite;
    [SerializeField]
    private UILabel removeCost;

    //Cancel
    [SerializeField]
    private GameObject cancelPopup;
    /// <summary>
    /// Shown when cancelling an upgrade or build, which refunds half the cost. Hidden when
    /// cancelling an obstacle removal, which refunds removeCost in full.
    /// </summary>
    [SerializeField]
    private GameObject cancelHalfLabel;
    [SerializeField]
    private UILabel cancelHeader;

    //Boost
    [SerializeField]
    private GameObject boostConfirmPopup;
    [SerializeField]
    private UILabel boostConfirmCost;

    /// <summary>
    /// Played by SendUpdateToItem after a paid finish.
    /// </summary>
    [SerializeField]
    private AudioSource m_FinishNow;
    /// <summary>
    /// Need-more panel, found by name or spawned by SpawnNeedMore when a balance is too low.
    /// </summary>
    private GameObject needMore;

	/// <summary>
	/// Marks a time-gem boost in progress. DisableAllButtons clears it, so it must be set after any
	/// button rebuild and before CheckSale reads it.
	/// </summary>
	private bool isBoost;
	/// <summary>
	/// Marks a time-gem finish in progress. It is cleared the same way as isBoost.
	/// </summary>
	private bool isFinish;
    /// <summary>
    /// Currency key matched by CheckSale and CheckFreeSale: "coin", "darkOrb" or "timeGem". Any
    /// other value, including the initial "Gold", matches no case, so nothing is spent and only the
    /// HUD currency display refreshes.
    /// </summary>
    public string cType = "Gold";

	/// <summary>
	/// The selection's components, cached by UpdateButtonOptions for use by the click and sale
	/// code.
	/// </summary>
	private UpgradeStatCollection upgradeInfo;
	private ProductionCollection prodCollection;
    private BuildingProduction buildProd;

    private MPEObstacle obstacleInfo;
    
    /// <summary>
    /// True while a new store item is being positioned. ShowPlacementOptions sets it, and Confirm
    /// or Cancel clears it.
    /// </summary>
    private bool isPlacement;
    /// <summary>
    /// Set by SetNewBuildingCost. On confirm, a decoration skips the BuildingProduction.Build call.
    /// </summary>
    private bool isDeco;

    private MPEObject selectedObject;
	/// <summary>
	/// Assigning through this property rebuilds the buttons and both name labels. The value must be
	/// non-null, because UpdateButtonOptions calls GetComponent on it. SetPrivateSelected stores a
	/// selection without either step.
	/// </summary>
	public MPEObject SelectedObject{
		get {return selectedObject;}
		set
        {
            selectedObject = value;
            UpdateButtonOptions();
            DisplayItemName();
        }
	}

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
        // The panel hides itself once nothing is selected, for example on the frame after
        // TutorialUpgradeFinish clears the field.
        if(selectedObject == null)
        {
            this.gameObject.SetActive(false);
        }
	}
    /// <summary>
    /// A leftover obstacleInfo makes any later coin or dark-matter charge also remove that
    /// obstacle. This clears it.
    /// </summary>
    public void ResetObstacleInfo()
    {
        obstacleInfo = null;
    }
    /// <summary>
    /// Stores the price and currency of a store item before it is placed. ChargePlacementCost
    /// charges these values later.
    /// </summary>
    public void SetNewBuildingCost(int cost, string cType, bool _isDeco)
    {
        this.cost = cost;
        this.cType = cType;
        this.isDeco = _isDeco;
    }
    /// <summary>
    /// Charges the cost and cType stored by SetNewBuildingCost.
    /// </summary>
    public void ChargePlacementCost()
    {
        CheckSale();
    }
    /// <summary>
    /// Clears the field directly rather than through the property, so no buttons are rebuilt.
    /// Update then hides the panel.
    /// </summary>
    public void TutorialUpgradeFinish()
    {
        isFinish = true;
        MPEController.instance.DeselectObject();
        selectedObject = null;
    }
    public void ShowPlacementOptions()
    {
        this.gameObject.SetActive(true);
        // The coroutine resumes at end of frame, after DisableAllButtons below has run. The grid
        // therefore lays out only Cancel and Confirm.
        StartCoroutine(ResetGridAfterFrames());
        DisableAllButtons();
        cancel.gameObject.SetActive(true);
        confirm.gameObject.SetActive(true);
        nameLabel.text = string.Empty;
        isPlacement = true;
    }
    IEnumerator ResetGridAfterFrames()
    {
        yield return new WaitForEndOfFrame();
        uiGrid.Reposition();
    }
    /// <summary>
    /// Sets the selection without rebuilding the buttons or names, unlike the SelectedObject
    /// setter.
    /// </summary>
    public void SetPrivateSelected(MPEObject selected)
    {
        selectedObject = selected;
    }
	/// <summary>
	/// Receives names such as "03_Upgrade". The switch uses the text after the first underscore, so
	/// "05_CancelYes" selects the CancelYes case. A name without an underscore makes Split return
	/// one element, and index 1 throws.
	/// </summary>
	private void HandleClick(string buttonName)
	{
        // The tutorial manager is looked up by name on every click. When it is absent, all the
        // gating below is skipped.
        GameObject go = GameObject.Find("MPTutorialManager");
        if (go != null)
        {
            // During this step only Upgrade does anything: it opens the upgrade window and
            // advances the tutorial. Execution then continues to the checks below with the step
            // that NextPage moved to.
            if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.UpgradeTM)//if we are in the tutorial and its time to do the upgrade
            {
                if (buttonName == "03_Upgrade")
                {
                    hudMan.infoWindow.ShowUpgradeOptions(SelectedObject.gameObject.GetComponent<UpgradeStatCollection>(), SelectedObject);
                    go.GetComponent<MPTutorialManager>().NextPage();
                }
                else
                {
                    return;//we are in a tutorial step, and this isnt the right button so do nothing.
                }
            }
            // During the upgrade-confirm step, every button routed here is ignored.
            if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.ConfirmUpgradeTM)
            {
                return;//pressing other buttons wont let the player do the correct action
            }
            // Only Confirm works during this step. It confirms the placement without a charge
            // (ConfirmStoreObjectPurchase(false) plus CheckFreeSale), starts the build for
            // non-decorations, and reselects the item so the menu rebuilds for the placed
            // building.
            if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.PlaceSniperTower)//if its time to place a tower, require the right friggen button
            {
                if (buttonName == "00_Confirm")
                {
                    MPEController.instance.isPlacingStoreItem = false;
                    if (isPlacement || isDeco)
                    {
                        // Kept in a local because DeselectObject runs before the item is selected
                        // again.
                        MPEStructureItem tempStorage = MPEController.instance.GetSelectedObject();
                        MPEController.instance.ConfirmStoreObjectPurchase(false);
                        
                        CheckFreeSale();
                        if (isDeco == false)
                        {
                            selectedObject.GetComponent<BuildingProduction>().Build();
                        }
                        isDeco = false;
                        isPlacement = false;
                        MPEController.instance.DeselectObject();
                        MPEController.instance.SelectObject(tempStorage);
                    }
                    go.GetComponent<MPTutorialManager>().NextPage();
                    // The save runs only if a ServerController object exists in the scene.
                    GameObject SC = GameObject.Find("ServerController");
                    if (SC != null)
                    {
                        SC.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, true);
                    }
                    return;//pressing any other button isnt good!
                }
                else
                {
                    return;
                }
            }
            // This step finishes the build for free. With isFinish set and cType "timeGem",
            // CheckFreeSale goes to SendUpdateToItem without spending gems.
            if (go.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.FinishSniperTower)//if you are to finish building, force player to click the right button
            {
                if (buttonName == "06_FinishNow")
                {
                    isFinish = true;
                    cType = "timeGem";
                    CheckFreeSale();
                    DisplayItemName();
                    MPEController.instance.DeselectObject();
                    go.GetComponent<MPTutorialManager>().NextPage();
                    return;
                }
                else
                {
                    return;//if its not in the onfirn all the other buttons, return
                }
            }
            //if it reaches this point it was a button from normal game play
        }//else the game should be in regular play mode
		switch(buttonName.Split('_')[1])
		{
			// Rebuilding after collection re-evaluates the Collect button against the new
			// production value.
			case "Collect":
			{
					SelectedObject.GetComponent<ProductionCollection>().CollectProduction();
					UpdateButtonOptions();
			}break;

			case "Upgrade":
			{
                hudMan.infoWindow.ShowUpgradeOptions(SelectedObject.gameObject.GetComponent<UpgradeStatCollection>(), SelectedObject);
			}break;

			case "Info":
			{
                hudMan.infoWindow.ShowInfo(SelectedObject.gameObject.GetComponent<UpgradeStatCollection>(),SelectedObject);
			}break;

			// During placement this cancels the store purchase directly. Otherwise it titles the
			// popup for the running operation and opens it; the popup's buttons come back as
			// CancelYes and CancelNo.
			case "Cancel":
			{
                if(isPlacement)
                {
                    MPEController.instance.CancelStoreObjectPurchase();
                }
                else
                {
                    // The checks run in the order removal, upgrade, build. If several match, the
                    // last one sets the header.
                    if(obstacleInfo != null && obstacleInfo.IsRemoving() == 1)
                    {
                        cancelHalfLabel.SetActive(false);
                        cancelHeader.text = "Cancel Remove";
                    }
                    if(upgradeInfo != null && upgradeInfo.IsUpgrading() == 1)
                    {
                        cancelHeader.text = "Cancel Upgrade";
                        cancelHalfLabel.SetActive(true);
                    }
                    if(buildProd != null && buildProd.IsBuilding() == 1)
                    {
                        cancelHeader.text = "Cancel Build";
                        cancelHalfLabel.SetActive(true);
                    }
                    cancelPopup.SetActive(true);
                }
                // Placement mode ends on both branches.
                isPlacement = false;
                MPEController.instance.isPlacingStoreItem = false;
			}break;
            case "CancelNo":
                {
                    cancelPopup.SetActive(false);
                }break;
            // Upgrades and builds refund half their cost by integer division, so 75 gold refunds
            // 37. Obstacles refund removeCost in full. Each animation runs from the current
            // balance to balance plus refund, before the Add call changes the balance.
            case "CancelYes":
                {
                    cancelPopup.SetActive(false);
                    if (upgradeInfo != null && upgradeInfo.IsUpgrading() == 1)
                    {
                        upgradeInfo.CancelUpgrade();
                        if (upgradeInfo.cCostType == UpgradeStatCollection.CurrencyCost.Gold)
                        {
                            // The amount is UpgradeCost[currentIndex + 1], the same next-level
                            // price that UpdateButtonOptions shows on the Upgrade button.
                            hudMan.IncreaseGoldAnim(ItemManager.Instance.GetGold(), upgradeInfo.UpgradeCost[upgradeInfo.currentIndex + 1] / 2 + ItemManager.Instance.GetGold());
                            ItemManager.Instance.AddGold(upgradeInfo.UpgradeCost[upgradeInfo.currentIndex + 1] / 2);
                        }
                        else if (upgradeInfo.cCostType == UpgradeStatCollection.CurrencyCost.DM)
                        {
                            hudMan.IncreaseDMAnim(ItemManager.Instance.GetDarkMatter(), upgradeInfo.UpgradeCost[upgradeInfo.currentIndex + 1] / 2 + ItemManager.Instance.GetDarkMatter());
                            ItemManager.Instance.AddDarkMatter(upgradeInfo.UpgradeCost[upgradeInfo.currentIndex + 1] / 2);
                        }
                    }
                    if (buildProd != null && buildProd.IsBuilding() == 1)
                    {
                        // A cancelled build frees its grid cells and destroys the object. The
                        // panel then hides, since nothing is left to act on.
                        MPEController.instance.grid.EmptyGridSquares(selectedObject.transform.position.x, selectedObject.transform.position.z, selectedObject);
                        if (buildProd.cCostType == UpgradeStatCollection.CurrencyCost.Gold)
                        {
                            hudMan.IncreaseGoldAnim(ItemManager.Instance.GetGold(), buildProd.CostToBuild / 2 + ItemManager.Instance.GetGold());
                            ItemManager.Instance.AddGold(buildProd.CostToBuild / 2);
                        }
                        else if (buildProd.cCostType == UpgradeStatCollection.CurrencyCost.DM)
                        {
                            hudMan.IncreaseDMAnim(ItemManager.Instance.GetDarkMatter(), buildProd.CostToBuild / 2 + ItemManager.Instance.GetDarkMatter());
                            ItemManager.Instance.AddDarkMatter(buildProd.CostToBuild / 2);
                        }
                        Destroy(selectedObject.gameObject);
                        this.gameObject.SetActive(false);
                    }
                    // Obstacle refunds return the full removeCost, in whichever of the two
                    // currencies the obstacle uses.
                    if(obstacleInfo != null)
                    {
                        obstacleInfo.CancelRemoval();
                        if(obstacleInfo.currencyType == UpgradeStatCollection.CurrencyCost.DM)
                        {
                            hudMan.IncreaseDMAnim(ItemManager.Instance.GetDarkMatter(), obstacleInfo.removeCost + ItemManager.Instance.GetDarkMatter());
                            ItemManager.Instance.AddDarkMatter(obstacleInfo.removeCost);
                        }
                        if(obstacleInfo.currencyType == UpgradeStatCollection.CurrencyCost.Gold)
                        {
                            hudMan.IncreaseGoldAnim(ItemManager.Instance.GetGold(), obstacleInfo.removeCost + ItemManager.Instance.GetGold());
                            ItemManager.Instance.AddGold(obstacleInfo.removeCost);
                        }
                    }
                    // Both placement buttons are hidden before the rebuild shows the buttons for
                    // the new state.
                    cancel.gameObject.SetActive(false);
                    confirm.gameObject.SetActive(false);
                    UpdateButtonOptions();
                }break;
			// Confirms a store placement. CheckSale then charges the cost and cType stored earlier
			// by SetNewBuildingCost, and the base is saved.
			case "Confirm":
			{
                MPEController.instance.isPlacingStoreItem = false;
                if (isPlacement || isDeco)
                {
                    MPEController.instance.ConfirmStoreObjectPurchase(true);
                }
				CheckSale();

				cancel.gameObject.SetActive(false);
				confirm.gameObject.SetActive(false);
                // Only non-decoration items start construction through BuildingProduction.Build.
                if (isDeco == false)
                {
                    selectedObject.GetComponent<BuildingProduction>().Build();
                }
                isDeco = false;
                isPlacement = false;
                GameObject SC = GameObject.Find("ServerController");
                if (SC != null)
                {
                    SC.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, true);
                }
			}break;
			// Boost is priced in time gems. With isBoost set, CheckSale checks the balance but
			// spends nothing; SendUpdateToItem opens the confirmation popup, and BoostConfirmYes
			// spends the gems.
			case "Boost":
			{	
                cType = "timeGem";
				isBoost = true;
                CheckSale();
			}break;
			
			// Pays time gems to complete the running upgrade or build at once. CheckSale
			// recomputes the price from CalculateCost or CostToFinish.
			case "FinishNow":
			{
				isFinish = true;
                cType = "timeGem";
				CheckSale();
                DisplayItemName();
                UpdateButtonOptions();
            }break;
			
			// Removal is charged in the obstacle's own currency. CheckSale removes the obstacle
			// and spends removeCost when the balance covers it.
			case "Remove":
			{
				cost = obstacleInfo.removeCost;
				if(obstacleInfo.currencyType == UpgradeStatCollection.CurrencyCost.DM)
				{
                    cType = "darkOrb";
				}
				else
				{
                    cType = "coin";
				}
				CheckSale();
			}break;
            case "BoostClose":
                {
                    boostConfirmPopup.SetActive(false);
                }break;
            // Spends BoostCost[currentIndex], the amount CheckSale checked the balance against
            // before the popup opened.
            case "BoostConfirmYes":
                {
                    upgradeInfo.RequestBoost();
                    boostConfirmPopup.SetActive(false);
                    ItemManager.Instance.SpendTimeGem(upgradeInfo.BoostCost[upgradeInfo.currentIndex]);
                    hudMan.UpdateCurrency();
                    UpdateButtonOptions();
                }break;
			// An unknown suffix is only logged.
			default:
            {
                Debug.Log("NO CASE FOR: " + buttonName);
            }break;
		}
	}
	/// <summary>
	/// Hides every button, re-reads the selection's components, then shows what fits. Upgradable
	/// objects get Info and Upgrade, and economy buildings also get Collect and Boost. Running
	/// upgrades or builds get FinishNow and Cancel, and obstacles get Remove or Cancel. Through
	/// DisableAllButtons it also clears isFinish and isBoost.
	/// </summary>
	public void UpdateButtonOptions()
	{
		DisableAllButtons ();
		upgradeInfo = SelectedObject.GetComponent<UpgradeStatCollection> ();
        buildProd = SelectedObject.GetComponent<BuildingProduction>();
        obstacleInfo = SelectedObject.GetComponent<MPEObstacle>();
        if(upgradeInfo != null)
        {
            nameLabel.gameObject.SetActive(true);
            info.SetActive(true);
            // Upgrade appears only below the top level. With a Level length of 3, indices 0 and 1
            // show it and index 2 hides it. Its price is the next entry, UpgradeCost[currentIndex
            // + 1].
            if(upgradeInfo.currentIndex < upgradeInfo.Level.Length - 1)
            {
                upgrade.SetActive(true);
                if (upgradeInfo.cCostType == UpgradeStatCollection.CurrencyCost.DM)
                {
                    upgradeCTypeSprite.spriteName = "darkOrb";
                }
                else
                {
                    upgradeCTypeSprite.spriteName = "coin";
                }
                upgradeCostLabel.text = upgradeInfo.UpgradeCost[upgradeInfo.currentIndex + 1].ToString();
            }
            // Only Economy buildings carry a ProductionCollection. Collect needs produced value
            // above zero and no upgrade running.
            if(upgradeInfo.bType == UpgradeStatCollection.BuildingType.Economy)
            {
                prodCollection = SelectedObject.GetComponent<ProductionCollection>();
                if (prodCollection.currentProductionValue > 0 && upgradeInfo.IsUpgrading() != 1)
                {
                    collect.gameObject.SetActive(true);
                }
                if (prodCollection.pType == ProductionCollection.ProductionType.DM)
                {
                    collectTypeSprite.spriteName = "darkOrb";
                }
                else
                {
                    collectTypeSprite.spriteName = "coin";
                }
                // Boost needs a level value of 4 or more (Level[currentIndex], not the index
                // itself) and a collector that isn't already boosting.
                if (upgradeInfo.Level[upgradeInfo.currentIndex] >= 4 && prodCollection.GetBoosting() == 0)
                {
                    boostCostLabel.text = upgradeInfo.BoostCost[upgradeInfo.currentIndex].ToString();
                    boost.gameObject.SetActive(true);
                }
            }
            // A running upgrade swaps Upgrade for FinishNow and Cancel. FinishNow's price comes
            // from CalculateCost.
            if(upgradeInfo.IsUpgrading() == 1)
            {
                upgrade.SetActive(false);
                finishNow.SetActive(true);
                finishCostLabel.text = upgradeInfo.CalculateCost().ToString();
                
                cancel.SetActive(true);
            }
        }


        // A running build likewise swaps Upgrade for FinishNow, priced by CostToFinish, plus
        // Cancel.
        if(buildProd != null)
        {
            if(buildProd.IsBuilding() == 1)
            {
                upgrade.SetActive(false);
                finishNow.SetActive(true);
                finishCostLabel.text = buildProd.CostToFinish.ToString();
                cancel.SetActive(true);
            }
        }
        else
        {
            // Objects without BuildingProduction hide the name label here. The obstacle branch
            // below turns it back on.
            nameLabel.gameObject.SetActive(false);
        }
        // Layout runs before the obstacle branch. DelayButtonPlacement sets the obstacle button
        // positions afterwards.
        uiGrid.Reposition();

        if(obstacleInfo != null)
        {
            // An IsRemoving value of 0 offers Remove with its price and currency sprite. Otherwise
            // Cancel is offered for the running removal.
            if(obstacleInfo.IsRemoving() == 0)
            {
                remove.gameObject.SetActive(true);
                removeCost.text = obstacleInfo.removeCost.ToString();
                if(obstacleInfo.currencyType == UpgradeStatCollection.CurrencyCost.DM)
                {
                    removeCTypeSprite.spriteName = "darkOrb";
                }
                else
                {
                    removeCTypeSprite.spriteName = "coin";
                }
                nameLabel.gameObject.SetActive(true);
                nameLabel.text = selectedObject.itemName;
            }
            else
            {
                cancel.gameObject.SetActive(true);
                nameLabel.gameObject.SetActive(true);
                nameLabel.text = selectedObject.itemName;
            }
            StartCoroutine(DelayButtonPlacement());
        }
	}
    /// <summary>
    /// Waits 0.01 seconds, past the grid reset, then moves Remove and Cancel to the same local
    /// position (150, 0, 0). The obstacle branch activates one of the two.
    /// </summary>
    IEnumerator DelayButtonPlacement()
    {
        yield return new WaitForSeconds(0.01f); //get past the first frame where the grid needs to reset
        remove.transform.localPosition = new Vector3(150, 0, 0);
        cancel.transform.localPosition = new Vector3(150, 0, 0);
    }
	/// <summary>
	/// Hides every grid child and resets upgradeInfo, prodCollection and both action flags.
	/// </summary>
	private void DisableAllButtons()
	{
		foreach(Transform child in uiGrid.transform)
		{
			child.gameObject.SetActive(false);
		}
		upgradeInfo = null;
		prodCollection = null;
		isFinish = false;
		isBoost = false;
	}
    /// <summary>
    /// Writes the item name to the menu label and to the object's floating name panel. For
    /// upgradable objects it appends the level, currentIndex + 1, so index 2 shows "Level 3". The
    /// floating label starts transparent, and DelayName reveals it at end of frame.
    /// </summary>
    private void DisplayItemName()
    {
        selectedObject.namePanel.SetActive(true);
        selectedObject.namePanel.GetComponentInChildren<UILabel>().alpha = 0;
        UpgradeStatCollection upg = selectedObject.GetComponent<UpgradeStatCollection>();
        selectedObject.namePanel.GetComponentInChildren<UILabel>().text = selectedObject.itemName;
        nameLabel.text = selectedObject.itemName;
        if (upg != null)
        {
            nameLabel.text += " (Level " + (upg.currentIndex + 1) + ")";
            selectedObject.namePanel.GetComponentInChildren<UILabel>().text += "\n(Level " + (upg.currentIndex + 1) + ")";
        }
        StartCoroutine(DelayName());
    }
    /// <summary>
    /// At end of frame, re-activates this panel if it was hidden, then shows the floating label.
    /// Each reference is checked because the selection may have changed in the meantime.
    /// </summary>
    private IEnumerator DelayName()
    {
        yield return new WaitForEndOfFrame();
        if(this.gameObject.activeSelf == false)
        {
            this.gameObject.SetActive(true);
        }
        if (selectedObject != null && selectedObject.namePanel != null && selectedObject.namePanel.GetComponentInChildren<UILabel>() != null)
        {
            selectedObject.namePanel.GetComponentInChildren<UILabel>().alpha = 1;
        }
    }
    /// <summary>
    /// Applies a time-gem action once the charge decision is made. A finish completes the running
    /// upgrade and/or build and plays the finish sound. A boost only opens the confirmation popup.
    /// The method ends by rebuilding the buttons, which clears isFinish and isBoost.
    /// </summary>
    private void SendUpdateToItem()
    {
        if (isFinish)
        {
            if (upgradeInfo.IsUpgrading() == 1)
            {
                upgradeInfo.AutoCompleteUpgrade();
            }
            if (buildProd.IsBuilding() == 1)
            {
                buildProd.AutoCompleteBuild();
            }
            //play sound
            m_FinishNow.Play();
        }
        if (isBoost)
        {
            boostConfirmPopup.SetActive(true);
            boostConfirmCost.text = upgradeInfo.BoostCost[upgradeInfo.currentIndex].ToString();
        }
        UpdateButtonOptions();
    }
    /// <summary>
    /// Same effects as CheckSale but with no balance check and no spending. For "coin" and
    /// "darkOrb" it removes a set obstacle; for "timeGem" it goes to SendUpdateToItem. The cost
    /// values assigned in the timeGem case are not charged here.
    /// </summary>
    private void CheckFreeSale()
    {
        switch (cType)
        {
            case "coin":
                {
                    if (obstacleInfo != null)
                    {
                        obstacleInfo.Remove();
                        UpdateButtonOptions();
                    }
                }break;
            case "darkOrb":
                {
                    if (obstacleInfo != null)
                    {
                        obstacleInfo.Remove();
                        UpdateButtonOptions();
                    }
                }break;
            case "timeGem":
                {
                    if (isFinish)
                    {
                        if (upgradeInfo != null && upgradeInfo.IsUpgrading() == 1)
                        {
                            cost = upgradeInfo.CalculateCost();//set it, but charge for it later
                        }
                        if(buildProd != null && buildProd.IsBuilding() == 1)
                        {
                            cost = buildProd.CostToFinish;
                        }
                    }
                    if (isBoost)
                    {
                        cost = upgradeInfo.BoostCost[upgradeInfo.currentIndex];
                    }
                    SendUpdateToItem();
                }break;
        }
        hudMan.UpdateCurrency();
    }
    /// <summary>
    /// Charges cost in the currency named by cType and applies the action when the balance covers
    /// it. Otherwise it hands the need-more panel this object, the currency's display name and the
    /// cost. For coin and dark matter the only action applied is removal of a set obstacleInfo.
    /// </summary>
    private void CheckSale()
    {
        switch(cType)
        {
            case "coin":
                {
                    // The test is >=, so an equal balance is enough: 100 gold buys a 100-gold item
                    // and leaves 0.
                    if(ItemManager.Instance.GetGold() >= cost)
                    {
                        if (obstacleInfo != null)
                        {
                            obstacleInfo.Remove();
                            UpdateButtonOptions();
                        }
                        ItemManager.Instance.SpendGold(cost);
                    }
                    else
                    {
                        // Reuses a panel found by name, or spawns one and points its anchor at the
                        // HUD camera.
                        needMore = GameObject.Find("NeedMorePanel");
                        if (needMore == null)
                        {
                            SpawnNeedMore();
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;

                        }
                        // The panel is configured through SendMessage, so receiving methods are
                        // looked up by name on its components.
                        needMore.SendMessage("SetPurchasePanel", this.gameObject);
                        needMore.SendMessage("SetCurrency", "Gold");
                        needMore.SendMessage("SetItemsCost", cost);
                        needMore.SendMessage("UpdateWindow");
                    }
                }break;
            case "darkOrb":
                {
                    if (ItemManager.Instance.GetDarkMatter() >= cost)
                    {
                        if (obstacleInfo != null)
                        {
                            obstacleInfo.Remove();
                            UpdateButtonOptions();
                            FlurryBinding.logEvent("MP Obstacle: Removed", false);
                            GA.API.Design.NewEvent("MP Obstacle: Removed");
                        }
                        ItemManager.Instance.SpendDarkMatter(cost);
                    }
                    else
                    {
                        needMore = GameObject.Find("NeedMorePanel");
                        if (needMore == null)
                        {
                            SpawnNeedMore();
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                        }
                        needMore.SendMessage("SetPurchasePanel", this.gameObject);
                        needMore.SendMessage("SetCurrency", "Dark Matter");
                        needMore.SendMessage("SetItemsCost", cost);
                        needMore.SendMessage("UpdateWindow");
                    }
                }break;
            case "timeGem":
                {   
                    // The cost is recomputed from live state. Finish uses CalculateCost or
                    // CostToFinish, and boost uses BoostCost[currentIndex]. If an upgrade and a
                    // build are both running, the build's price wins because it is assigned last.
                    if(isFinish)
                    {
                        if (upgradeInfo != null && upgradeInfo.IsUpgrading() == 1)
                        {
                            cost = upgradeInfo.CalculateCost();//set it, but charge for it later
                        }
                        if (buildProd != null && buildProd.IsBuilding() == 1)
                        {
                            cost = buildProd.CostToFinish;
                        }
                    }
                    if (isBoost)
                    {
                        cost = upgradeInfo.BoostCost[upgradeInfo.currentIndex];
                    }
                    // A boost is only checked here; its gems are spent in BoostConfirmYes.
                    if (ItemManager.Instance.GetTimeGems() >= cost)
                    {
                        if (isBoost == false)
                        {
                            ItemManager.Instance.SpendTimeGem(cost);
                        }
                        SendUpdateToItem();
                        if (isFinish)
                        {
                            if (upgradeInfo != null && upgradeInfo.IsUpgrading() == 1)
                            {
                                // Analytics event names use the object name with the "(Clone)"
                                // suffix that Unity adds to instances removed.
                                string building = upgradeInfo.name.Replace("(Clone)", string.Empty);
                                cost = upgradeInfo.CalculateCost();//set it, but charge for it later
                                FlurryBinding.logEvent("MP Finish Upgrade: " + building, false);
                                GA.API.Design.NewEvent("MP Finish Upgrade: " + building);
                            }
                            if (buildProd != null && buildProd.IsBuilding() == 1)
                            {
                                cost = buildProd.CostToFinish;
                                string building = buildProd.name.Replace("(Clone)", string.Empty);
                                FlurryBinding.logEvent("MP Finish Building: " + building, false);
                                GA.API.Design.NewEvent("MP Finish Building: " + building);
                            }
                            
                        }
                    }
                    else
                    {
                        needMore = GameObject.Find("NeedMorePanel");
                        if (needMore == null)
                        {
                            SpawnNeedMore();
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;

                        }
                        needMore.SendMessage("SetPurchasePanel", this.gameObject);
                        needMore.SendMessage("SetCurrency", "Time Gems");
                        needMore.SendMessage("SetItemsCost", cost);
                        needMore.SendMessage("UpdateWindow");
                    }
                }break;
        }
        hudMan.UpdateCurrency();
    }
    /// <summary>
    /// Loads the panel prefab from Resources and parents it under the HUD camera at local z -100
    /// with unit scale. It is named "NeedMorePanel" so later GameObject.Find calls reuse it instead
    /// of spawning another.
    /// </summary>
    private void SpawnNeedMore()
    {
        GameObject preNeedMore = Resources.Load("HUD/NeedMorePanel") as GameObject;
        needMore = Instantiate(preNeedMore, Vector3.zero, Quaternion.identity) as GameObject;
        needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        needMore.transform.localPosition = new Vector3(0, 0, -100);
        needMore.transform.localScale = Vector3.one;
        // DontRequireReceiver lets children without a CheckParent method ignore the message
        // without an error.
        needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        needMore.name = "NeedMorePanel";
    }
}
