/*
 * Tracks one building's upgrade level and timer, using parallel per-level stat arrays indexed by
 * currentIndex. In the "MP Editor" scene, Update counts real time toward
 * TimeToUpgrade[currentIndex] minutes once construction has finished. When that time is reached,
 * it awards XP, advances currentIndex, and pushes the new level's stats to TowerObject and
 * ProductionCollection through SetValuesToCurrentIndex and then SetTrueValues. Economy and Other
 * buildings may then be replaced by the prefab named in upgradeObj, which inherits the index and
 * tables through LoadNextUpgrade and TranferStats. Time spent away is applied when callers use
 * SetLastKnownTime and IsLoaded(true), after which Update calls CalculateTimePassed;
 * AutoCompleteUpgrade finishes an upgrade at once.
 */
using System;
using UnityEngine;

public class UpgradeStatCollection : MonoBehaviour
{
	public enum BuildingType
	{
		Economy,
		Defense,
		Other
	}

	public enum FinishFXSize
	{
		Small,
		Medium,
		Large
	}

	public enum CurrencyCost
	{
		DM,
		Gold
	}

	/// <summary>
	/// Chooses the completion side effects. Economy freezes production and sets its cap and rate,
	/// Defense pushes health and damage to TowerObject, and Other gets neither from SetTrueValues,
	/// although it shares Economy's replacement path.
	/// </summary>
	public UpgradeStatCollection.BuildingType bType = UpgradeStatCollection.BuildingType.Defense;

	public UpgradeStatCollection.CurrencyCost cCostType = UpgradeStatCollection.CurrencyCost.Gold;

	[SerializeField]
	public int[] Level;

	[SerializeField]
	public float[] Health;

	[SerializeField]
	public int[] TimeToUpgrade;

	[SerializeField]
	public int[] XP;

	[SerializeField]
	public int[] Damage;

	[SerializeField]
	public int[] UpgradeCost;

	[SerializeField]
	public int[] ProductionRate;

	[SerializeField]
	public int[] ProductionCap;

	[SerializeField]
	public int[] RequiredLevel;

	[SerializeField]
	public int[] BoostCost;

	/// <summary>
	/// Hidden while an upgrade runs and re-enabled when it finishes or is cancelled.
	/// </summary>
	public MeshRenderer MeshRend;

	/// <summary>
	/// Prefab name under "Destructible Buildings/" that replaces this object when an Economy or
	/// Other upgrade completes. An empty value keeps the object in place and skips the destroy.
	/// </summary>
	public string upgradeObj;

	public GameObject ActiveFX;

	public GameObject PhaseFX;

	public GameObject Phase_1;

	public GameObject Phase_2;

	public GameObject FinishPhase;

	/// <summary>
	/// Ascending thresholds in minutes of remaining time, paired element for element with
	/// TimeGemMultiplier. CalculateCost places the remaining time between two neighbouring entries.
	/// </summary>
	private int[] TimeIndex = new int[]
	{
		4,
		60,
		120,
		180,
		240,
		480,
		720,
		960,
		1200,
		1440,
		2880,
		4320,
		5760,
		7200,
		8640,
		10080
	};

	/// <summary>
	/// Per-minute price factor at the matching TimeIndex entry. The values fall as the thresholds
	/// grow, so longer waits cost less per minute.
	/// </summary>
	private float[] TimeGemMultiplier = new float[]
	{
		1f,
		0.33f,
		0.25f,
		0.22f,
		0.2125f,
		0.19375f,
		0.1861f,
		0.1833f,
		0.18166f,
		0.18055f,
		0.1329861f,
		0.1171296f,
		0.109375f,
		0.104583f,
		0.101388f,
		0.099206f
	};

	/// <summary>
	/// Created from "HUD/UpgradePanel" in Start, but only in the editor scene. It is shown by
	/// DisplayUpgradeBar while an upgrade runs and hidden otherwise.
	/// </summary>
	public GameObject upgradeInfoContainer;

	private UIFilledSprite upgradeBar;

	private UILabel upgradeLabel;

	public UpgradeStatCollection.FinishFXSize fxSize;

	/// <summary>
	/// Shared index into every stat array. SetValuesToCurrentIndex, TranferStats and each
	/// completion path move it.
	/// </summary>
	public int currentIndex;

	private int CurrentLevel;

	private float CurrentHealth;

	private int CurrentTimeToUpgrade;

	private int CurrentXP;

	private int CurrentDamage;

	private int CurrentUpgradeCost;

	private int CurrentRate;

	private int CurrentCap;

	private int CurrentRequire;

	/// <summary>
	/// Set once the last index is reached; no method here sets it back to false.
	/// </summary>
	private bool maxed;

	/// <summary>
	/// Seconds spent so far on the current upgrade. It grows by Time.deltaTime each frame and by
	/// offline time in CalculateTimePassed, and completion or cancel sets it back to 0.
	/// </summary>
	private float localTimer;

	private bool upgrading;

	/// <summary>
	/// Marks a completion whose cleanup (unfreeze production, restore meshes, hide the finish FX)
	/// has not run yet. The end of Update's editor branch consumes it.
	/// </summary>
	private bool finishedUpgrade;

	/// <summary>
	/// Set by TranferStats on a replacement building so that Start's index-0 defaults and Update's
	/// loaded handling leave its transferred values alone.
	/// </summary>
	public bool transfered;

	/// <summary>
	/// UTC moment from which offline progress is measured. Upgrade and SetLastKnownTime set it.
	/// </summary>
	private DateTime lastKnownTime;

	/// <summary>
	/// True only when Start ran in the "MP Editor" scene. It gates the whole upgrade timer and
	/// RemoveUpgradeMeshes.
	/// </summary>
	private bool inEditor;

	/// <summary>
	/// One-shot request set by IsLoaded. Update applies the saved index, and any offline time, on
	/// the next frame and then clears it.
	/// </summary>
	private bool loaded;

	private float activeTimer;

	public AudioSource m_UpgradeSound;

	/// <summary>
	/// Construction component. While its IsBuilding() returns 1, the upgrade logic in Update waits.
	/// </summary>
	private BuildingProduction bProd;

	/// <summary>
	/// Runs its work only in the editor scene, so outside it bProd is found lazily in Update and no
	/// HUD panel or finish FX is created.
	/// </summary>
	private void Start()
	{
		if (Application.loadedLevelName == "MP Editor")
		{
			inEditor = true;
			if (fxSize == FinishFXSize.Small)
			{
				this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS01"), base.transform.position, Quaternion.identity) as GameObject);
				this.FinishPhase.SetActive(false);
			}
			else if (this.fxSize == UpgradeStatCollection.FinishFXSize.Medium)
			{
				this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS02"), base.transform.position, Quaternion.identity) as GameObject);
				this.FinishPhase.SetActive(false);
			}
			else if (this.fxSize == UpgradeStatCollection.FinishFXSize.Large)
			{
				this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS03"), base.transform.position, Quaternion.identity) as GameObject);
				this.FinishPhase.SetActive(false);
			}
			// A freshly placed building starts at index 0. Saved buildings get their index through
			// IsLoaded, and replacement buildings get theirs through TranferStats.
			if (!this.loaded && !this.transfered)
			{
				this.CurrentLevel = this.Level[0];
				this.CurrentHealth = this.Health[0];
				this.CurrentTimeToUpgrade = this.TimeToUpgrade[0];
				this.CurrentXP = this.XP[0];
				this.CurrentDamage = this.Damage[0];
				this.CurrentUpgradeCost = this.UpgradeCost[1];
				this.CurrentRate = this.ProductionRate[0];
				this.CurrentCap = this.ProductionCap[0];
				this.CurrentRequire = this.RequiredLevel[0];
				this.SetValuesToCurrentIndex(0);
				this.SetTrueValues(0);
			}
			this.bProd = base.gameObject.GetComponent<BuildingProduction>();
			this.upgradeInfoContainer = (UnityEngine.Object.Instantiate(Resources.Load("HUD/UpgradePanel"), base.transform.position, Quaternion.identity) as GameObject);
			this.upgradeInfoContainer.transform.parent = base.transform;
			this.upgradeBar = this.upgradeInfoContainer.GetComponentInChildren<UIFilledSprite>();
			this.upgradeLabel = this.upgradeInfoContainer.GetComponentInChildren<UILabel>();
		}
	}

	public bool IsMaxed()
	{
		return this.maxed;
	}

	public void IsLoaded(bool state)
	{
		this.loaded = state;
	}

	/// <summary>
	/// Reports the upgrading flag as 1 or 0 rather than as a bool.
	/// </summary>
	public int IsUpgrading()
	{
		if (this.upgrading)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Restores the upgrade state without touching localTimer or lastKnownTime. Unlike Upgrade, it
	/// saves nothing and plays no sound.
	/// </summary>
	public void StartUpgrading(int state)
	{
		if (state == 1)
		{
			this.upgrading = true;
			if (this.MeshRend != null)
			{
				this.SetMeshesForUpgrading();
			}
		}
		else
		{
			this.upgrading = false;
		}
	}

	public DateTime GrabLatestTime()
	{
		return this.lastKnownTime;
	}

	/// <summary>
	/// The per-frame driver. In the editor it applies loaded state, checks for max level, advances
	/// the timer, completes upgrades and runs the cleanup; elsewhere it only applies loaded stats.
	/// </summary>
	private void Update()
	{
		if (this.bProd == null)
		{
			this.bProd = base.gameObject.GetComponent<BuildingProduction>();
		}
		if (this.inEditor && this.bProd.IsBuilding() != 1)
		{
			// Creates the finish effect for fxSize the same way Start does whenever FinishPhase is
			// null.
			if (this.FinishPhase == null)
			{
				if (this.fxSize == UpgradeStatCollection.FinishFXSize.Small)
				{
					this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS01"), base.transform.position, Quaternion.identity) as GameObject);
					this.FinishPhase.SetActive(false);
				}
				else if (this.fxSize == UpgradeStatCollection.FinishFXSize.Medium)
				{
					this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS02"), base.transform.position, Quaternion.identity) as GameObject);
					this.FinishPhase.SetActive(false);
				}
				else if (this.fxSize == UpgradeStatCollection.FinishFXSize.Large)
				{
					this.FinishPhase = (UnityEngine.Object.Instantiate(Resources.Load("DynamicFX/PFB_ImportAppearS03"), base.transform.position, Quaternion.identity) as GameObject);
					this.FinishPhase.SetActive(false);
				}
			}
			// CalculateTimePassed runs first because it may complete the upgrade and bump
			// currentIndex. The stats are then applied for the resulting index.
			if (this.loaded && this.upgrading && !this.transfered)
			{
				this.CalculateTimePassed();
				this.SetValuesToCurrentIndex(this.currentIndex);
				this.SetTrueValues(this.currentIndex);
				this.loaded = false;
			}
			else if (this.loaded && !this.transfered)
			{
				// SetTrueValues runs before ProductionCollection.CalculateTimePassed, so that
				// component already holds this level's cap and rate when the offline production is
				// worked out.
				this.SetValuesToCurrentIndex(this.currentIndex);
				this.SetTrueValues(this.currentIndex);
				if (this.bType == UpgradeStatCollection.BuildingType.Economy)
				{
					GameObject serverControllerObj = GameObject.Find("ServerController");
					base.gameObject.GetComponent<ProductionCollection>().CalculateTimePassed();
					base.gameObject.GetComponent<ProductionCollection>().UpdateCollectionStolen(serverControllerObj.GetComponent<ServerController>());
					serverControllerObj.GetComponent<ServerController>().UpdateLootStolen();
				}
				this.loaded = false;
			}
			// The !finishedUpgrade test lets a completion made outside the timer, by
			// AutoCompleteUpgrade or by CalculateTimePassed just above, reach the cleanup below
			// once. After that, this early return skips the timer and the cleanup on every frame.
			if (this.currentIndex == this.Level.Length - 1 && !this.finishedUpgrade)
			{
				this.maxed = true;
				this.upgradeInfoContainer.SetActive(false);
				this.currentIndex = this.Level.Length - 1;
				return;
			}
			if (this.upgrading)
			{
				if (this.bType == UpgradeStatCollection.BuildingType.Economy)
				{
					// Production stays frozen every frame for as long as an Economy building is
					// upgrading.
					base.gameObject.GetComponent<ProductionCollection>().FreezeProduction(true);
					base.gameObject.GetComponent<ProductionCollection>().ResetCollectLabel();
				}
				this.DisplayUpgradeBar();
				this.localTimer += Time.deltaTime;
				// Example: with TimeToUpgrade[currentIndex] = 5, completion starts once localTimer
				// reaches 300 seconds.
				if (this.localTimer >= (float)(this.TimeToUpgrade[this.currentIndex] * 60))
				{
					// Completion takes two frames. The first frame past the threshold shows the
					// finish FX, advances the tutorial or refreshes the selected-building buttons,
					// and returns. The next frame finds the FX active and falls through to the
					// real completion. With no FinishPhase, completion happens in the first frame.
					if (this.FinishPhase != null && !this.FinishPhase.activeSelf)
					{
						this.FinishPhase.transform.position = base.gameObject.transform.position;
						this.FinishPhase.SetActive(true);
						GameObject tutorialManagerObj = GameObject.Find("MPTutorialManager");
						if (tutorialManagerObj != null)
						{
							// Only the FinishSniperTower tutorial step reacts here. With the
							// tutorial manager present at any other step, nothing is refreshed.
							if (tutorialManagerObj.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.FinishSniperTower)
							{
								MPEController.instance.selectUI.GetComponent<MPESelectedUI>().TutorialUpgradeFinish();
								tutorialManagerObj.GetComponent<MPTutorialManager>().NextPage();
							}
						}
						else
						{
							MPEController.instance.selectUI.GetComponent<MPESelectedUI>().UpdateButtonOptions();
						}
						return;
					}
					this.localTimer = 0f;
					this.upgrading = false;
					if (this.m_UpgradeSound != null)
					{
						this.m_UpgradeSound.Play();
					}
					this.finishedUpgrade = true;
					// XP comes from the index being left, so currentIndex is incremented only
					// afterwards.
					GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(this.XP[this.currentIndex]);
					this.currentIndex++;
					if (this.bType == UpgradeStatCollection.BuildingType.Economy || this.bType == UpgradeStatCollection.BuildingType.Other)
					{
						this.SetValuesToCurrentIndex(this.currentIndex);
						this.SetTrueValues(this.currentIndex);
						// Analytics events carry the new level's Level value and are keyed by the
						// object's tag.
						if (base.gameObject.tag == "MP_Base")
						{
							GA.API.Design.NewEvent("MP Upgrade: Time Machine Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: Time Machine Level " + this.Level[this.currentIndex].ToString(), false);
						}
						else if (base.gameObject.tag == "MP_DMCollector")
						{
							GA.API.Design.NewEvent("MP Upgrade: Harvester Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: Harvester Level " + this.Level[this.currentIndex].ToString(), false);
						}
						else if (base.gameObject.tag == "MP_GoldCollector")
						{
							GA.API.Design.NewEvent("MP Upgrade: Mine Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: Mine Level " + this.Level[this.currentIndex].ToString(), false);
						}
						// The replacement receives the new currentIndex and the same array
						// references before this object is destroyed.
						this.LoadNextUpgrade();
						if (this.upgradeObj != string.Empty)
						{
							UnityEngine.Object.Destroy(base.gameObject);
						}
					}
					else if (this.bType == UpgradeStatCollection.BuildingType.Defense)
					{
						this.SetValuesToCurrentIndex(this.currentIndex);
						this.SetTrueValues(this.currentIndex);
						// OpenBunker_MP is tested before Bunker_MP because any name containing
						// "OpenBunker_MP" also contains "Bunker_MP".
						if (base.gameObject.name.Contains("OpenBunker_MP"))
						{
							GA.API.Design.NewEvent("MP Upgrade: OpenBunker Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: OpenBunker Level " + this.Level[this.currentIndex].ToString(), false);
						}
						else if (base.gameObject.name.Contains("Bunker_MP"))
						{
							GA.API.Design.NewEvent("MP Upgrade: Bunker Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: Bunker Level " + this.Level[this.currentIndex].ToString(), false);
						}
						else if (base.gameObject.name.Contains("CoveredWoodenTower_MP"))
						{
							GA.API.Design.NewEvent("MP Upgrade: Sniper Tower Level " + this.Level[this.currentIndex].ToString());
							FlurryBinding.logEvent("MP Upgrade: Sniper Tower Level " + this.Level[this.currentIndex].ToString(), false);
						}
					}
					// Online status is saved after every timed completion, whatever the building
					// type.
					GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
				}
			}
			else
			{
				this.upgradeInfoContainer.SetActive(false);
			}
			// One-shot cleanup after any completion. This is also where the finish FX shown at
			// completion is switched off again.
			if (this.finishedUpgrade)
			{
				if (this.bType == UpgradeStatCollection.BuildingType.Economy)
				{
					base.gameObject.GetComponent<ProductionCollection>().FreezeProduction(false);
				}
				if (this.MeshRend != null)
				{
					this.RemoveUpgradeMeshes();
				}
				this.finishedUpgrade = false;
				if (this.FinishPhase != null)
				{
					this.FinishPhase.SetActive(false);
				}
			}
		}
		else if (this.bProd.IsBuilding() != 1)
		{
			// Outside the editor, only the saved index and Economy production time are applied; no
			// upgrade timing happens here.
			if (this.loaded)
			{
				this.SetValuesToCurrentIndex(this.currentIndex);
				this.SetTrueValues(this.currentIndex);
				if (this.bType == UpgradeStatCollection.BuildingType.Economy)
				{
					base.gameObject.GetComponent<ProductionCollection>().CalculateTimePassed();
				}
				this.loaded = false;
			}
			// RemoveUpgradeMeshes returns at once here because inEditor is false, so the meshes
			// are left as they are.
			this.RemoveUpgradeMeshes();
		}
	}

	public void RequestBoost()
	{
		// Boosting needs the building's Level value at currentIndex to be at least 4. Otherwise,
		// or without a ProductionCollection, nothing happens.
		if (this.Level[this.currentIndex] >= 4)
		{
			ProductionCollection productionCollection = base.gameObject.GetComponent<ProductionCollection>();
			if (productionCollection != null)
			{
				productionCollection.ApplyBoost();
			}
		}
	}

	/// <summary>
	/// Turns the time left on the current upgrade into a price. It scales the remaining minutes by
	/// a multiplier placed between two TimeIndex brackets, rounds the result, and returns at least
	/// 1.
	/// </summary>
	public int CalculateCost()
	{
		// These defaults are used when the loop sets no bracket. lowerMultiplier and
		// upperMultiplier start at zero for the same reason.
		int lowerBracketMinutes = this.TimeIndex[0];
		int upperBracketMinutes = this.TimeIndex[1];
		float lowerMultiplier = 0f;
		float upperMultiplier = 0f;
		float remainingSeconds = 0f;
		float remainingMinutes = 0f;
		float multiplierRange = 0f;
		float upperToRemainingRatio = 0f;
		remainingSeconds = (float)(this.TimeToUpgrade[this.currentIndex] * 60) - this.localTimer;
		remainingMinutes = remainingSeconds / 60f;
		// Walks the thresholds upward. Each threshold the remaining time exceeds becomes the lower
		// bracket (lowerBracketMinutes, lowerMultiplier). The first one it doesn't exceed becomes
		// the upper bracket (upperBracketMinutes, upperMultiplier), and setting i to 9999 ends the
		// loop.
		for (int i = 0; i < this.TimeIndex.Length; i++)
		{
			if (remainingMinutes > this.TimeIndex[i])
			{
				// This line sets the upper bracket only when the remaining time exceeds the last
				// threshold. In that case upperMultiplier stays 0, and the multiplier grows with
				// remaining/10080. Example: 20160 minutes left gives a multiplier of twice the
				// last factor.
				if (i == this.TimeIndex.Length - 1)
				{
					upperBracketMinutes = this.TimeIndex[i];
				}
				lowerBracketMinutes = this.TimeIndex[i];
				lowerMultiplier = this.TimeGemMultiplier[i];
			}
			else if (remainingMinutes <= this.TimeIndex[i])
			{
				upperBracketMinutes = this.TimeIndex[i];
				upperMultiplier = this.TimeGemMultiplier[i];
				i = 9999;
			}
		}
		Debug.Log("MIN: " + lowerBracketMinutes);
		Debug.Log("MAX: " + upperBracketMinutes);
		// The multiplier is interpolated between the two brackets in proportion to
		// remaining/upper. Example: 30 minutes left with localTimer 0 gives lower 4 (1.0) and
		// upper 60 (0.33). Then upperToRemainingRatio = 60/30 = 2, multiplierReduction = -0.67/2 =
		// -0.335, the multiplier becomes 0.665, and the cost is 30*0.665 ≈ 20.
		multiplierRange = upperMultiplier - lowerMultiplier;
		upperToRemainingRatio = (float)upperBracketMinutes / remainingMinutes;
		float multiplierReduction = multiplierRange / upperToRemainingRatio;
		upperMultiplier -= multiplierReduction;
		remainingMinutes *= upperMultiplier;
		// Example: with 2 minutes left, the brackets are 4 (lowerMultiplier 0) and upper 4 (1.0).
		// The multiplier is 1 - 2/4 = 0.5 and 2 * 0.5 = 1. With no time left, the ratio is
		// infinite and the product is 0, so the result is raised to 1.
		if (remainingMinutes < 1f)
		{
			remainingMinutes = 1f;
		}
		return Mathf.RoundToInt(remainingMinutes);
	}

	/// <summary>
	/// Finishes the current upgrade at once, whatever localTimer holds. It follows the timed
	/// completion path but logs "MP Boost" events, and it then saves status, player info and
	/// buildings. The FX shown here is hidden by Update's cleanup on the next frame.
	/// </summary>
	public void AutoCompleteUpgrade()
	{
		Debug.Log("Auto complete");
		if (this.FinishPhase != null)
		{
			this.FinishPhase.transform.position = base.gameObject.transform.position;
			this.FinishPhase.SetActive(true);
		}
		this.finishedUpgrade = true;
		this.upgrading = false;
		if (this.m_UpgradeSound != null)
		{
		}
		this.localTimer = 0f;
		// XP comes from the index being left, before the increment.
		GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(this.XP[this.currentIndex]);
		this.currentIndex++;
		if (this.bType == UpgradeStatCollection.BuildingType.Economy || this.bType == UpgradeStatCollection.BuildingType.Other)
		{
			this.SetValuesToCurrentIndex(this.currentIndex);
			this.SetTrueValues(this.currentIndex);
			if (base.gameObject.tag == "MP_Base")
			{
				GA.API.Design.NewEvent("MP Boost: Time Machine Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: Time Machine Level " + this.Level[this.currentIndex].ToString(), false);
			}
			else if (base.gameObject.tag == "MP_DMCollector")
			{
				GA.API.Design.NewEvent("MP Boost: Harvester Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: Harvester Level " + this.Level[this.currentIndex].ToString(), false);
			}
			else if (base.gameObject.tag == "MP_GoldCollector")
			{
				GA.API.Design.NewEvent("MP Boost: Bought Mine Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: Bought Mine Level " + this.Level[this.currentIndex].ToString(), false);
			}
			this.LoadNextUpgrade();
			if (this.upgradeObj != string.Empty)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else if (this.bType == UpgradeStatCollection.BuildingType.Defense)
		{
			this.SetValuesToCurrentIndex(this.currentIndex);
			this.SetTrueValues(this.currentIndex);
			if (base.gameObject.name.Contains("OpenBunker_MP"))
			{
				GA.API.Design.NewEvent("MP Boost: OpenBunker Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: OpenBunker Level " + this.Level[this.currentIndex].ToString(), false);
			}
			else if (base.gameObject.name.Contains("Bunker_MP"))
			{
				GA.API.Design.NewEvent("MP Boost: Bunker Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: Bunker Level " + this.Level[this.currentIndex].ToString(), false);
			}
			else if (base.gameObject.name.Contains("CoveredWoodenTower_MP"))
			{
				GA.API.Design.NewEvent("MP Boost: Sniper Tower Level " + this.Level[this.currentIndex].ToString());
				FlurryBinding.logEvent("MP Boost: Sniper Tower Level " + this.Level[this.currentIndex].ToString(), false);
			}
		}
		// These saves still run after Destroy above, because Unity destroys the object only at the
		// end of the frame.
		GameObject serverControllerObj = GameObject.Find("ServerController");
		serverControllerObj.GetComponent<ServerController>().SaveOnlineStatus(true);
		serverControllerObj.GetComponent<ServerController>().SavePlayerInfo();
		serverControllerObj.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
	}

	/// <summary>
	/// Shows the time left and the progress of either the upgrade or, while bProd is still
	/// building, the construction (TimeToBuild, in minutes).
	/// </summary>
	public void DisplayUpgradeBar()
	{
		this.upgradeInfoContainer.SetActive(true);
		string timeText = string.Empty;
		float remainingMinutes;
		if (this.bProd.IsBuilding() != 1)
		{
			remainingMinutes = (float)this.TimeToUpgrade[this.currentIndex] - this.localTimer / 60f;
		}
		else
		{
			remainingMinutes = (float)this.bProd.TimeToBuild - this.bProd.localTimer / 60f;
		}
		// Formats the time by size. 95.25 minutes gives "1h 35m", 2.5 minutes gives "2m 30s", and
		// anything under a minute is shown rounded up in seconds, so 0.25 gives "15s".
		if (remainingMinutes >= 1f)
		{
			float remainingHours = remainingMinutes / 60f;
			float remainderMinutes = remainingMinutes % 60f;
			if (remainingHours >= 1f)
			{
				timeText += Mathf.FloorToInt(remainingHours);
				timeText += "h ";
				timeText += Mathf.RoundToInt(remainderMinutes);
				timeText += "m";
			}
			else if (remainderMinutes >= 1f)
			{
				timeText += Mathf.FloorToInt(remainderMinutes);
				timeText += "m ";
				timeText += Mathf.RoundToInt(60f * (remainderMinutes % 1f));
				timeText += "s";
			}
		}
		else
		{
			timeText = Mathf.CeilToInt(60f * remainingMinutes) + "s";
		}
		this.upgradeLabel.text = timeText;
		if (this.bProd.IsBuilding() != 1)
		{
			// Progress fraction from 0 to 1, from seconds spent over the required seconds.
			this.upgradeBar.fillAmount = this.localTimer / (float)(this.TimeToUpgrade[this.currentIndex] * 60);
		}
		else
		{
			this.upgradeBar.fillAmount = this.bProd.localTimer / (float)(this.bProd.TimeToBuild * 60);
		}
		this.upgradeInfoContainer.transform.parent = base.transform;
	}

	/// <summary>
	/// Moves currentIndex and caches that level's stats; SetTrueValues reads this cache, so this
	/// call must come first. Every array except TimeToUpgrade and XP needs an entry at index.
	/// </summary>
	public void SetValuesToCurrentIndex(int index)
	{
		this.currentIndex = index;
		if (this.currentIndex == this.Level.Length - 1)
		{
			this.maxed = true;
		}
		this.CurrentLevel = this.Level[this.currentIndex];
		this.CurrentHealth = this.Health[this.currentIndex];
		// TimeToUpgrade and XP may be one entry shorter than Level. An index past their end reuses
		// their last entry.
		if (this.currentIndex <= this.TimeToUpgrade.Length - 1)
		{
			this.CurrentTimeToUpgrade = this.TimeToUpgrade[this.currentIndex];
			this.CurrentXP = this.XP[this.currentIndex];
		}
		else
		{
			this.CurrentTimeToUpgrade = this.TimeToUpgrade[this.TimeToUpgrade.Length - 1];
			this.CurrentXP = this.XP[this.XP.Length - 1];
		}
		this.CurrentDamage = this.Damage[this.currentIndex];
		this.CurrentRate = this.ProductionRate[this.currentIndex];
		this.CurrentCap = this.ProductionCap[this.currentIndex];
		this.CurrentRequire = this.RequiredLevel[this.currentIndex];
		// At max level, CurrentUpgradeCost keeps its previous value.
		if (!this.maxed)
		{
			this.CurrentUpgradeCost = this.UpgradeCost[currentIndex];
		}
	}

	/// <summary>
	/// Pushes the cached Current* values to other components. Economy and Defense buildings set
	/// health and enemy damage on a TowerObject if one is present, Economy also sets production cap
	/// and rate, and Other changes nothing.
	/// </summary>
	public void SetTrueValues(int index)
	{
		if (this.bType == UpgradeStatCollection.BuildingType.Economy)
		{
			if (base.gameObject.GetComponent<TowerObject>() != null)
			{
				TowerObject economyTower = base.gameObject.GetComponent<TowerObject>();
				economyTower.SetHealthMP(this.CurrentHealth);
				for (int i = 0; i < economyTower.m_Enemies.Length; i++)
				{
					economyTower.m_Enemies[i].SetDamage(this.CurrentDamage);
				}
			}
		}
		else if (this.bType == UpgradeStatCollection.BuildingType.Defense && base.gameObject.GetComponent<TowerObject>() != null)
		{
			TowerObject defenseTower = base.gameObject.GetComponent<TowerObject>();
			defenseTower.SetHealthMP(this.CurrentHealth);
			for (int j = 0; j < defenseTower.m_Enemies.Length; j++)
			{
				defenseTower.m_Enemies[j].SetDamage(this.CurrentDamage);
			}
		}
		if (base.gameObject.GetComponent<ProductionCollection>() != null && this.bType == UpgradeStatCollection.BuildingType.Economy)
		{
			base.gameObject.GetComponent<ProductionCollection>().productionCap = ((float)this.CurrentCap);
			base.gameObject.GetComponent<ProductionCollection>().productionRatePerHour = ((float)this.CurrentRate);
		}
	}

	/// <summary>
	/// Applies the time since lastKnownTime. If that time plus localTimer is more than the required
	/// seconds, exactly one upgrade completes; otherwise the away time is added to localTimer.
	/// </summary>
	public void CalculateTimePassed()
	{
		DateTime utcNow = DateTime.UtcNow;
		Debug.Log("Current: " + utcNow);
		Debug.Log("Logged: " + this.lastKnownTime);
		TimeSpan timeAway = utcNow.Subtract(this.lastKnownTime);
		double totalMinutes = timeAway.TotalMinutes;
		// Example: with TimeToUpgrade 60 (3600 s) and localTimer 600, 40 minutes away gives 3000,
		// so localTimer becomes 3000. 55 minutes away gives 3900 and completes. An exact match
		// does not complete here, but Update's check does so on the next frame.
		if (totalMinutes * 60.0 + (double)this.localTimer > ((double)(this.TimeToUpgrade[this.currentIndex]) * 60))
		{
			if (this.FinishPhase != null)
			{
				this.FinishPhase.transform.position = base.gameObject.transform.position;
				this.FinishPhase.SetActive(true);
			}
			this.finishedUpgrade = true;
			this.upgrading = false;
			if (this.m_UpgradeSound != null)
			{
				this.m_UpgradeSound.Play();
			}
			GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(this.XP[this.currentIndex]);
			this.currentIndex++;
			if (this.bType == UpgradeStatCollection.BuildingType.Economy || this.bType == UpgradeStatCollection.BuildingType.Other)
			{
				this.SetValuesToCurrentIndex(this.currentIndex);
				this.SetTrueValues(this.currentIndex);
				Debug.Log("Upgraded while away " + this.currentIndex);
				if (base.gameObject.tag == "MP_Base")
				{
					GA.API.Design.NewEvent("MP Upgrade: Time Machine Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: Time Machine Level " + this.Level[this.currentIndex].ToString(), false);
				}
				else if (base.gameObject.tag == "MP_DMCollector")
				{
					GA.API.Design.NewEvent("MP Upgrade: Harvester Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: Harvester Level " + this.Level[this.currentIndex].ToString(), false);
				}
				else if (base.gameObject.tag == "MP_GoldCollector")
				{
					GA.API.Design.NewEvent("MP Upgrade: Mine Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: Mine Level " + this.Level[this.currentIndex].ToString(), false);
				}
				this.LoadNextUpgrade();
				if (this.upgradeObj != string.Empty)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			else if (this.bType == UpgradeStatCollection.BuildingType.Defense)
			{
				this.SetValuesToCurrentIndex(this.currentIndex);
				this.SetTrueValues(this.currentIndex);
				if (base.gameObject.name.Contains("OpenBunker_MP"))
				{
					GA.API.Design.NewEvent("MP Upgrade: OpenBunker Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: OpenBunker Level " + this.Level[this.currentIndex].ToString(), false);
				}
				else if (base.gameObject.name.Contains("Bunker_MP"))
				{
					GA.API.Design.NewEvent("MP Upgrade: Bunker Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: Bunker Level " + this.Level[this.currentIndex].ToString(), false);
				}
				else if (base.gameObject.name.Contains("CoveredWoodenTower_MP"))
				{
					GA.API.Design.NewEvent("MP Upgrade: Sniper Tower Level " + this.Level[this.currentIndex].ToString());
					FlurryBinding.logEvent("MP Upgrade: Sniper Tower Level " + this.Level[this.currentIndex].ToString(), false);
				}
			}
		}
		else
		{
			Debug.Log("Current tImer: " + this.localTimer);
			Debug.Log("To be added: " + totalMinutes * 60.0);
			this.localTimer += (float)totalMinutes * 60f;
		}
		if (this.inEditor)
		{
			GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
		}
	}

	/// <summary>
	/// Must be set before IsLoaded(true) so that Update's CalculateTimePassed measures from the
	/// saved moment.
	/// </summary>
	public void SetLastKnownTime(DateTime lastTime)
	{
		this.lastKnownTime = lastTime;
	}

	/// <summary>
	/// Starts an upgrade only if none is running. It records the UTC start for offline progress and
	/// saves through ServerController. localTimer is not reset here; it relies on the reset done by
	/// the last completion or cancel.
	/// </summary>
	public void Upgrade()
	{
		if (!this.upgrading)
		{
			Debug.Log("Checked with base");
			if (this.MeshRend != null)
			{
				this.SetMeshesForUpgrading();
			}
			this.lastKnownTime = DateTime.UtcNow;
			if (this.m_UpgradeSound != null)
			{
				this.m_UpgradeSound.Play();
			}
			GameObject serverControllerObj = GameObject.Find("ServerController");
			serverControllerObj.GetComponent<ServerController>().SavePlayerInfo();
			serverControllerObj.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
			this.upgrading = true;
		}
	}

	/// <summary>
	/// Stops the upgrade and resets its timer. currentIndex, XP and the cost are not touched here.
	/// </summary>
	public void CancelUpgrade()
	{
		if (this.upgrading)
		{
			if (this.bType == UpgradeStatCollection.BuildingType.Economy)
			{
				base.gameObject.GetComponent<ProductionCollection>().FreezeProduction(false);
			}
			this.upgrading = false;
			this.finishedUpgrade = false;
			this.localTimer = 0f;
			if (this.MeshRend != null)
			{
				this.RemoveUpgradeMeshes();
			}
		}
	}

	/// <summary>
	/// Spawns the next prefab with the same position, rotation and parent, then hands it this
	/// object's index and array references. It passes this object's exact production amount only
	/// when the new prefab has a ProductionCollection.
	/// </summary>
	public void LoadNextUpgrade()
	{
		if (this.upgradeObj != string.Empty)
		{
			GameObject upgradePrefab = (GameObject)Resources.Load("Destructible Buildings/" + this.upgradeObj);
			GameObject nextBuilding = (GameObject)UnityEngine.Object.Instantiate(upgradePrefab, base.transform.position, base.transform.rotation);
			nextBuilding.transform.parent = base.transform.parent;
			if (nextBuilding.GetComponent<ProductionCollection>() != null)
			{
				nextBuilding.GetComponent<UpgradeStatCollection>().TranferStats(this.currentIndex, this.Level, this.Health, this.TimeToUpgrade, this.XP, this.Damage, this.UpgradeCost, this.ProductionRate, this.ProductionCap, this.RequiredLevel, base.GetComponent<ProductionCollection>().exactAmount);
			}
			else
			{
				nextBuilding.GetComponent<UpgradeStatCollection>().TranferStats(this.currentIndex, this.Level, this.Health, this.TimeToUpgrade, this.XP, this.Damage, this.UpgradeCost, this.ProductionRate, this.ProductionCap, this.RequiredLevel, 0f);
			}
		}
	}

	/// <summary>
	/// LoadNextUpgrade calls this right after Instantiate, so transfered is already true when the
	/// new object's Start runs. That keeps Start from resetting the object to index 0.
	/// </summary>
	public void TranferStats(int index, int[] level, float[] health, int[] timeToUpgrade, int[] xp, int[] damage, int[] upgradeCost, int[] prodRate, int[] prodCap, int[] reqLvl, float currentProd = 0f)
	{
		this.transfered = true;
		this.currentIndex = index;
		this.Level = level;
		this.Health = health;
		this.TimeToUpgrade = timeToUpgrade;
		this.XP = xp;
		this.Damage = damage;
		this.UpgradeCost = upgradeCost;
		this.ProductionRate = prodRate;
		this.ProductionCap = prodCap;
		this.RequiredLevel = reqLvl;
		this.upgrading = false;
		// A currentProd of 0 means no amount was passed, so the new object's own exactAmount stays
		// as it is.
		if (currentProd != 0f)
		{
			base.gameObject.GetComponent<ProductionCollection>().exactAmount = currentProd;
		}
		this.SetValuesToCurrentIndex(this.currentIndex);
		this.SetTrueValues(this.currentIndex);
	}

	/// <summary>
	/// Callers check MeshRend first, because it is disabled here unconditionally. In "MP Level 1"
	/// the TowerObject is told about the change as well.
	/// </summary>
	public void SetMeshesForUpgrading()
	{
		if (Application.loadedLevelName == "MP Level 1")
		{
			base.gameObject.GetComponent<TowerObject>().SetUpgradingorBuilding();
		}
		this.MeshRend.enabled = false;
		if (this.ActiveFX != null)
		{
			this.ActiveFX.SetActive(false);
		}
		if (this.PhaseFX != null)
		{
			this.PhaseFX.SetActive(true);
		}
	}

	public void GenerateFinishFX()
	{
	}

	/// <summary>
	/// Reverses SetMeshesForUpgrading, but only in the editor scene.
	/// </summary>
	public void RemoveUpgradeMeshes()
	{
		if (!this.inEditor)
		{
			return;
		}
		if (this.MeshRend != null)
		{
			this.MeshRend.enabled = true;
		}
		if (this.PhaseFX != null)
		{
			this.PhaseFX.SetActive(false);
		}
		if (this.ActiveFX != null)
		{
			this.ActiveFX.SetActive(true);
		}
	}
}
