/*
 * Drives a popup that shows a building's stats either as plain info or as an upgrade offer, and
 * applies the upgrade once it is paid for. ShowInfo and ShowUpgradeOptions both store the
 * UpgradeStatCollection in currentItem and build stat rows with CreateItemInfo, which
 * PopulateStatBars draws. HandleClick later works on currentItem, so one of the Show methods must
 * run before a button click. An Upgrade click goes through CheckSale, which spends Gold or Dark
 * Matter when the balance covers the next level's cost, or else opens a shared NeedMorePanel.
 * During the tutorial's confirm-upgrade step the upgrade is applied without charging.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class MPInfoWindowManager : MonoBehaviour
{
	/// <summary>
	/// Root of the popup; hiding it closes the whole window.
	/// </summary>
	[SerializeField]
	private GameObject windowContainer;
	[SerializeField]
	private UILabel itemName;
	[SerializeField]
	private UILabel infoLabel;
	[SerializeField]
	private UISprite itemSprite;
	[SerializeField]
	private GameObject[] statBars;
	[SerializeField]
	private GameObject upgradeTitle;
	[SerializeField]
	private UILabel cantUpgradeLabel;
	[SerializeField]
	private UISprite levelSprite1;
	[SerializeField]
	private UISprite levelSprite2;
	[SerializeField]
	private UILabel upgradeTimeLabel;
	[SerializeField]
	private UIButton upgradeButton;
	[SerializeField]
	private UILabel upgradeCostLabel;
	[SerializeField]
	private UISprite upgradeCTypeSprite;

	/// <summary>
	/// Set by ShowInfo and ShowUpgradeOptions and read by CreateItemInfo, CheckSale and
	/// UpgradeItem, so it refers to whichever item was shown last.
	/// </summary>
	private UpgradeStatCollection currentItem;

	/// <summary>
	/// Holds the NeedMorePanel that CheckSale found or spawned; it is reassigned every time the
	/// balance falls short.
	/// </summary>
	private GameObject needMore;


	/// <summary>
	/// Refreshed after an upgrade so the selection buttons match the new level.
	/// </summary>
	[SerializeField]
	private MPESelectedUI SelectionOptions;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Button names must match the case strings exactly, and unmatched names do nothing. While the
	/// tutorial sits on its ConfirmUpgradeTM step, only "Upgrade" responds: Close is ignored, the
	/// tutorial advances and the upgrade is free.
	/// </summary>
	private void HandleClick(string buttonName)
	{
		GameObject MPTutorialManager = GameObject.Find("MPTutorialManager");
		
		if (MPTutorialManager != null && MPTutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.ConfirmUpgradeTM)
		{
			if (buttonName == "Upgrade")
			{ 
				MPTutorialManager.GetComponent<MPTutorialManager>().NextPage();
				CheckFreeSale();
			}
		}
		else
		{
			switch(buttonName)
			{
			case "Close":
				windowContainer.SetActive(false);
				break;
			case "Upgrade":
				CheckSale();
				break;
			}
		}
	}
	
	/// <summary>
	/// The upgrade is applied before the HUD currency and the selection options refresh, so both
	/// show the new level and balance. An object named MPEditorHUD must exist in the scene.
	/// </summary>
	private void UpgradeItem()
	{
		currentItem.Upgrade();
		windowContainer.SetActive(false);
		GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().UpdateCurrency();
		SelectionOptions.UpdateButtonOptions();
	}

	/// <summary>
	/// Each row is {stat name, current value, next value, max value}. For example, with
	/// currentIndex 2 and a Damage array of length 5, the row reads indices 2, 3 and 4. The row set
	/// follows currentItem's building type, so currentItem must already be assigned, which both
	/// callers do first.
	/// </summary>
	private List<string[]> CreateItemInfo(UpgradeStatCollection upgradeStats)
	{
		List<string[]> statStrings = new List<string[]>();
		int upgradeIndex;

		upgradeIndex = upgradeStats.currentIndex + 1;
		
		
		// At max level the next value falls back to the current one, which keeps the index inside
		// the array and shows no gain.
		if (upgradeStats.IsMaxed())
		{
			upgradeIndex = upgradeStats.currentIndex;
		}
			
		// Defense yields 2 rows, Economy 3 and Other 1. Any other type returns an empty list,
		// which hides every bar.
		switch(currentItem.bType)
		{
		case UpgradeStatCollection.BuildingType.Defense:
			string[] defenseStatsString1 = {"Damage", upgradeStats.Damage[upgradeStats.currentIndex].ToString(), upgradeStats.Damage[upgradeIndex].ToString(), upgradeStats.Damage[upgradeStats.Damage.Length - 1].ToString()};
			string[] defenseStatsString2 = {"Health", upgradeStats.Health[upgradeStats.currentIndex].ToString(), upgradeStats.Health[upgradeIndex].ToString(), upgradeStats.Health[upgradeStats.Health.Length - 1].ToString()};
			statStrings.Add(defenseStatsString1);
			statStrings.Add(defenseStatsString2);
			break;
		case UpgradeStatCollection.BuildingType.Economy:
			string[] bankStatsString1 = {"Capacity", upgradeStats.ProductionCap[upgradeStats.currentIndex].ToString(), upgradeStats.ProductionCap[upgradeIndex].ToString(), upgradeStats.ProductionCap[upgradeStats.ProductionCap.Length - 1].ToString()};
			string[] bankStatsString2 = {"Production Rate", upgradeStats.ProductionRate[upgradeStats.currentIndex].ToString(), upgradeStats.ProductionRate[upgradeIndex].ToString(), upgradeStats.ProductionRate[upgradeStats.ProductionRate.Length - 1].ToString()};
			string[] bankStatsString3 = {"Health", upgradeStats.Health[upgradeStats.currentIndex].ToString(), upgradeStats.Health[upgradeIndex].ToString(), upgradeStats.Health[upgradeStats.Health.Length - 1].ToString()};
			statStrings.Add(bankStatsString1);
			statStrings.Add(bankStatsString2);
			statStrings.Add(bankStatsString3);
			break;
		case UpgradeStatCollection.BuildingType.Other:
			string[] otherStatsString1 = {"Health", upgradeStats.Health[upgradeStats.currentIndex].ToString(), upgradeStats.Health[upgradeIndex].ToString(), upgradeStats.Health[upgradeStats.Health.Length - 1].ToString()};
			statStrings.Add(otherStatsString1);
			break;
		}	
		return statStrings;
	}
	
	/// <summary>
	/// Reads UpgradeCost and RequiredLevel at currentIndex + 1, so the item must not be at its last
	/// level.
	/// </summary>
	public void ShowUpgradeOptions(UpgradeStatCollection upgradeStats, MPEObject itemData)
	{
		currentItem = upgradeStats;
		windowContainer.gameObject.SetActive(true);
		itemName.gameObject.SetActive(false);
		upgradeTitle.transform.parent.gameObject.SetActive(true);

		Debug.Log(itemData.itemName);
		// Gold and Dark Matter items take their sprite from the text before the first '_' plus the
		// next level number. For example, currentIndex 0 gives "<prefix>_2". From currentIndex 2
		// upward the sprite keeps whatever name it had before.
		if (itemData.itemName.Contains("Gold") || itemData.itemName.Contains("Dark Matter"))
		{
			if (upgradeStats.currentIndex < 2)
			{
				itemSprite.spriteName = itemData.itemSpriteName.Split('_')[0] + "_" + (upgradeStats.currentIndex + 2);
			}
		}
		else
		{
			itemSprite.spriteName = itemData.itemSpriteName;
		}

		// The next level's display number is currentIndex + 2, because the current level shows as
		// currentIndex + 1. Below 10 one digit sprite is used. Otherwise the first two digits go
		// to two sprites, so 12 becomes "upgrade_1" and "upgrade_2".
		if (upgradeStats.currentIndex + 2 < 10)
		{
			levelSprite1.spriteName = "upgrade_" + (upgradeStats.currentIndex + 2);
			levelSprite2.gameObject.SetActive(false);
		}
		else
		{
			levelSprite1.spriteName = "upgrade_" + (upgradeStats.currentIndex + 2).ToString().Substring(0,1);
			levelSprite2.spriteName = "upgrade_" + (upgradeStats.currentIndex + 2).ToString().Substring(1,1);
			levelSprite2.gameObject.SetActive(true);
		}

		if (upgradeStats.cCostType == UpgradeStatCollection.CurrencyCost.DM)
		{
			upgradeCTypeSprite.spriteName = "darkOrb";
		}
		else
		{
			upgradeCTypeSprite.spriteName = "coin";
		}
		// The cost shown is that of the next level, the same value CheckSale later checks and
		// spends.
		upgradeCostLabel.text = upgradeStats.UpgradeCost[upgradeStats.currentIndex + 1].ToString();

		bool canUpgrade = false;

		// The player's TM level must reach the next level's required level. Requires a PlayerStats
		// object with PlayerLevelCollection.
		PlayerLevelCollection playerLevels = GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>();

		if (playerLevels.TMLevel >= upgradeStats.RequiredLevel[upgradeStats.currentIndex + 1])
		{
			canUpgrade = true;
		}

		// When allowed, the stats show, the cost is white and its parent's collider is on.
		// Otherwise a message replaces the stats, the cost turns red and the collider is off, so
		// the upgrade button cannot be clicked.
		if (canUpgrade)
		{
			statBars[0].transform.parent.gameObject.SetActive(true);
			cantUpgradeLabel.transform.parent.gameObject.SetActive(false);
			PopulateStatBars(CreateItemInfo(upgradeStats), true);
			upgradeCostLabel.color = Color.white;
			upgradeCostLabel.transform.parent.collider.enabled = true;
		}
		else
		{
			cantUpgradeLabel.transform.parent.gameObject.SetActive(true);
			statBars[0].transform.parent.gameObject.SetActive(false);
			cantUpgradeLabel.text = "You need to upgrade your Time Machine to Level " + upgradeStats.RequiredLevel[upgradeStats.currentIndex+1];
			upgradeCostLabel.color = Color.red;
			upgradeCostLabel.transform.parent.collider.enabled = false;
		}
		
		// Splits TimeToUpgrade at the current index into a quotient and a remainder by 60. A zero
		// part is left out, so 150 gives "2h 30m" and 0 gives an empty label.
		int minutes = upgradeStats.TimeToUpgrade[upgradeStats.currentIndex] / 60;
		int seconds = upgradeStats.TimeToUpgrade[upgradeStats.currentIndex] % 60;
		string upgradeTime = string.Empty;

		if (minutes > 0)
		{
			upgradeTime = upgradeTime + minutes + "h ";
		}
		
		if (seconds > 0)
		{
			upgradeTime = upgradeTime + seconds + "m";
		}
		
		upgradeTimeLabel.text = upgradeTime;
		infoLabel.text = itemData.itemInfo;
	}
	
	/// <summary>
	/// Shows the item at level currentIndex + 1, hides the upgrade section and draws the bars
	/// without the next-level overlay.
	/// </summary>
	public void ShowInfo(UpgradeStatCollection upgradeStats, MPEObject itemData)
	{
		windowContainer.gameObject.SetActive(true);
		upgradeTitle.transform.parent.gameObject.SetActive(false);
			
		currentItem = upgradeStats;
		itemName.gameObject.SetActive(true);
		itemName.text = itemData.itemName + " (Level " + (upgradeStats.currentIndex + 1) + ")";
		infoLabel.text = itemData.itemInfo;
		itemSprite.spriteName = itemData.itemSpriteName;
		PopulateStatBars(CreateItemInfo(upgradeStats), false);
	}
	
	/// <summary>
	/// Fills statBars in order from statStrings, hides bars that have no row, and ignores rows
	/// beyond the bar count. Each bar needs children named statIcon, statName, currentLevel and
	/// nextLevel. Values go through int.Parse, so each must be integer text.
	/// </summary>
	private void PopulateStatBars(List<string[]> statStrings, bool showUpgradeStats)
	{
		var longestBarX = 286f;
		var heightBarY = 26;
		
		for (int i = 0; i < statBars.Length; ++i)
		{
			if (i < statStrings.Count)
			{
				statBars[i].gameObject.SetActive(true);
				
				UISprite statIcon = statBars[i].transform.Find("statIcon").GetComponent<UISprite>();
				UILabel statName = statBars[i].transform.Find("statName").GetComponent<UILabel>();
				UISlicedSprite currentStatLevelSprite = statBars[i].transform.Find("currentLevel").GetComponent<UISlicedSprite>();
				UISlicedSprite nextStatLevelSprite = statBars[i].transform.Find("nextLevel").GetComponent<UISlicedSprite>();	
				int maxLevel = int.Parse(statStrings[i][3]);
				int currentLevel = int.Parse(statStrings[i][1]);
				
				// An unknown stat name keeps the icon's previous sprite.
				switch (statStrings[i][0])
				{
				case "Damage":
					statIcon.spriteName = "damageIcon";
					break;
				case "Health":
					statIcon.spriteName = "healthIcon";
					break;
				case "Capacity":
					statIcon.spriteName = "rangeIcon";
					break;
				case "Production Rate":
					statIcon.spriteName = "intensityIcon";
					break;
				}

				statName.text = statStrings[i][0]  + ": " + statStrings[i][1];
				// Width is 286 × value / max in float. For example, 40 of 100 gives 114.4.
				currentStatLevelSprite.transform.localScale = new Vector3((longestBarX * currentLevel)/maxLevel, heightBarY, 0);

				// Adds the gain to the label, e.g. "Damage: 40 + 10", and widens the overlay to
				// the next value.
				if (showUpgradeStats)
				{
					nextStatLevelSprite.gameObject.SetActive(true);
					int nextLevel = int.Parse(statStrings[i][2]);
					statName.text = statName.text + " + " + (nextLevel - currentLevel);
					nextStatLevelSprite.transform.localScale = new Vector3((longestBarX * nextLevel)/maxLevel, heightBarY, 0);
				}
				else
				{
					nextStatLevelSprite.gameObject.SetActive(false);
				}
			}
			else
			{
				statBars[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Applies the upgrade without spending any currency; the tutorial path calls it.
	/// </summary>
	public void CheckFreeSale()
	{
		UpgradeItem();
	}

	/// <summary>
	/// Checks the balance against the next level's cost and spends exactly that amount before
	/// upgrading. Cost types other than Gold and DM do nothing.
	/// </summary>
	private void CheckSale()
	{

		switch(currentItem.cCostType)
		{
		case UpgradeStatCollection.CurrencyCost.Gold:
			if (ItemManager.Instance.GetGold() >= currentItem.UpgradeCost[currentItem.currentIndex+1])
			{
				ItemManager.Instance.SpendGold(currentItem.UpgradeCost[currentItem.currentIndex+1]);
				UpgradeItem();
			}
			else
			{
				// An existing panel is reused by name. Only a freshly spawned one needs its anchor
				// camera set. UpdateWindow is sent last so it reads the values set just before.
				needMore = GameObject.Find("NeedMorePanel");
				if (needMore == null)
				{
					SpawnNeedMore();
					needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
				}
				needMore.SendMessage("SetPurchasePanel", this.gameObject);
				needMore.SendMessage("SetCurrency", "Gold");
				needMore.SendMessage("SetItemsCost", currentItem.UpgradeCost[currentItem.currentIndex+1]);
				needMore.SendMessage("UpdateWindow");
			}
			break;
		case UpgradeStatCollection.CurrencyCost.DM:
			if (ItemManager.Instance.GetDarkMatter() >= currentItem.UpgradeCost[currentItem.currentIndex+1])
			{
				ItemManager.Instance.SpendDarkMatter(currentItem.UpgradeCost[currentItem.currentIndex+1]);
				UpgradeItem();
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
				needMore.SendMessage("SetItemsCost", currentItem.UpgradeCost[currentItem.currentIndex+1]);
				needMore.SendMessage("UpdateWindow");
			}
			break;
		}	
	}
	
	/// <summary>
	/// Loads the prefab from Resources and parents it under the HUDCamera object at local z -100
	/// with unit scale. The rename lets later GameObject.Find calls reuse it instead of spawning
	/// another. DontRequireReceiver lets children without CheckParent pass silently.
	/// </summary>
	private void SpawnNeedMore()
	{
		GameObject needMorePanel = (GameObject)Resources.Load("HUD/NeedMorePanel");
		needMore = (GameObject)Instantiate(needMorePanel, Vector3.zero, Quaternion.identity);
		needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		needMore.transform.localPosition = new Vector3(0,0,-100);
		needMore.transform.localScale = Vector3.one;
		needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		needMore.name = "NeedMorePanel";
	}
}
