/*
 * Runs the raid-screen HUD: opponent name, loot on offer, trophy changes, a Dark Matter check
 * before searching for a new opponent, and a sliding exit panel. UpdatePlayerInfo computes loot
 * from the opponent's collectors plus a level-gap bonus and keeps the parts in fields.
 * UpdateAvailableLoot then reduces those parts by fractions reported for gold, dark matter and the
 * time machine. Start calls UpdatePlayerInfo, which seeds those fields.
 */
using UnityEngine;
using Holoville.HOTween;

public class MPRaidHUDManager : MonoBehaviour
{
	[SerializeField]
	private GameObject newOpponent;
	[SerializeField]
	private UILabel playerLabel;
	[SerializeField]
	private UILabel availableGold;
	[SerializeField]
	private UILabel availableDM;
	[SerializeField]
	private UILabel availableTrophies;
	[SerializeField]
	private UILabel defeatedTrophies;
	[SerializeField]
	private UILabel raidCostLabel;
	[SerializeField]
	private Transform exitPanel;
	[SerializeField]
	private UISprite arrowSprite;
	[SerializeField]
	private GameObject raidUnavailable;

	/// <summary>
	/// True while the exit panel sits at x 0. SlidePanel() flips it.
	/// </summary>
	private bool panelIsOut = true;
	/// <summary>
	/// Replaced by SetRaidCost; CheckSale and ChargeRaidCost both use it.
	/// </summary>
	public int raidCost = 250;

	// Local variable for resource gain from collector
	public int DMCurrencyChange;
	public int GoldCurrencyChange;
	/// <summary>
	/// Last fraction reported for each source. The initial -1 matches neither the &gt; 0 nor the ==
	/// 0 branch, so nothing is subtracted until a value arrives.
	/// </summary>
	float timemachine = -1f;
	float gold = -1f; 
	float darkmatter = -1;
	
	private GameObject needMore;

	/// <summary>
	/// Halved collector totals from UpdatePlayerInfo; each is zeroed once its source reports 0.
	/// </summary>
	private int DMCollected = 0;
	bool DMdoOnce = false;
	private int GoldCollected = 0;
	bool GolddoOnce = false;
	
	/// <summary>
	/// Level-gap bonus that was added to both currencies.
	/// </summary>
	private int DMGoldChange = 0;

	bool TMdoOnce = false;

	/// <summary>
	/// Indexed by the player's TM level in SetRaidCost.
	/// </summary>
	[SerializeField]
	private int[] raidCosts;

	public void RaidStarted()
	{
		SlidePanel(false);
		newOpponent.SetActive(false);
	}

	public void ShowRaidUnavailable()
	{
		raidUnavailable.gameObject.SetActive(true);
	}

	/// <summary>
	/// Whenever an MPTutorialManager object exists, every button is ignored.
	/// </summary>
	private void HandleClick(string buttonName)
	{
		GameObject MPTutorialManager = GameObject.Find("MPTutorialManager");
		
		if (MPTutorialManager != null)
		{
			return;
		}
		else
		{
			switch(buttonName)
			{
			case "NewOpponent":
				CheckSale();
				break;
			case "EndRaid":
				GameObject ServerController = GameObject.Find("ServerController");
				if (ServerController != null)
				{
					ServerController.GetComponent<ServerController>().isRaiding = false;
					ServerController.GetComponent<ServerController>().showAd = true;
				}
				LoadManager.Instance.LoadSceneAndMPEditor();
				break;
			case "TogglePanel":
				SlidePanel();
				break;
			case "CloseRaidUnavailable":
				raidUnavailable.gameObject.SetActive(false);
				break;
			default:
				Debug.Log("No case found for: " + buttonName);
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdatePlayerInfo();

		GameObject MPTutorialManager = GameObject.Find("MPTutorialManager");
		if (MPTutorialManager != null)
		{
			newOpponent.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// A fraction above 0 is stored. Exactly 0 marks the source as used up and removes its whole
	/// share from the currency fields for later calls. A negative value reuses the stored fraction.
	/// For example, GoldCurrencyChange 1500 made of GoldCollected 500 plus bonus 1000, with gold
	/// 0.6: 500 × 0.4 = 200 is subtracted and 1300 is shown.
	/// </summary>
	public void UpdateAvailableLoot(float _gold, float _darkmatter, float _timemachine)
	{
		int tempGold = GoldCurrencyChange;
		int tempDM = DMCurrencyChange;

		// We check the cases first of which can take away from the remaining total.
		if (_darkmatter > 0f)
		{
			darkmatter = _darkmatter;
		}
		else if (_darkmatter == 0f)
		{
			darkmatter = 0f;
			DMCurrencyChange -= DMCollected;
		}

		if (darkmatter > 0f)
		{
			int temp = (int)(DMCollected*(1-darkmatter));
			tempDM -= temp;
		}
		else if (darkmatter == 0)
		{
			tempDM -= DMCollected;
			DMCollected = 0;
		}

		if (_gold > 0f)
		{
			gold = _gold;
		}
		else if (_gold == 0f)
		{
			gold = 0f;
			GoldCurrencyChange -= GoldCollected;
		}

		if (gold > 0f)
		{
			int temp = (int)(GoldCollected * (1 - gold));
			tempGold -= temp;
		}
		else if(gold == 0)
		{
			tempGold-= (GoldCollected);
			GoldCollected = 0;
		}

		if (_timemachine > 0f)
		{
			timemachine = _timemachine;
		}
		else if (_timemachine == 0f)
		{
			DMCurrencyChange -= DMGoldChange;
			GoldCurrencyChange -= DMGoldChange;
			timemachine = 0f;
		}

		if (timemachine > 0f)
		{
			int temp = (int)(DMGoldChange * (1 - timemachine));
			tempGold -= temp;
			tempDM -= temp;
		}
		else if (timemachine == 0f)
		{
			tempGold -= (DMGoldChange);
			tempDM -= (DMGoldChange);
			DMGoldChange = 0;
		}

		// Once all three sources are at 0, both displays are forced to 0.
		if (timemachine == 0f && darkmatter == 0f && gold == 0f)
		{
			tempDM = 0;
			tempGold = 0;
		}

		availableGold.text = tempGold.ToString();
		availableDM.text = tempDM.ToString();
	}

	
	/// <summary>
	/// Needs ServerController, Buildings and PlayerStats objects. Collectors of type Both count
	/// toward both currencies and skip UpdateCollectionStolen.
	/// </summary>
	public void UpdatePlayerInfo()
	{
		ServerController sc = GameObject.Find("ServerController").GetComponent<ServerController>();
		string userName = sc.RaidinguserName;
		playerLabel.text = userName;
		
		GameObject buildingCollection = GameObject.Find("Buildings");

		// Get collectors
		ProductionCollection[] pC = buildingCollection.GetComponentsInChildren<ProductionCollection>();

		// Reset variables to ensure that values are the correct recorded amount
		DMCurrencyChange = 0;
		GoldCurrencyChange = 0;

		for (int i = 0; i < pC.Length; i++)
		{
			pC[i].CalculateTimePassed();

			if (pC[i].pType == ProductionCollection.ProductionType.Both)
			{
				DMCurrencyChange += pC[i].currentProductionValue;
				GoldCurrencyChange += pC[i].currentProductionValue;
			}
			else if (pC[i].pType == ProductionCollection.ProductionType.DM)
			{
				pC[i].UpdateCollectionStolen(sc);
				DMCurrencyChange += pC[i].currentProductionValue;
			}
			else if (pC[i].pType == ProductionCollection.ProductionType.Gold)
			{
				pC[i].UpdateCollectionStolen(sc);
				GoldCurrencyChange += pC[i].currentProductionValue;
			}
		}

		GameObject player = GameObject.Find("PlayerStats");
		int rLevel = player.GetComponent<PlayerLevelCollection>().TMLevel;

		int DMgoldadded = 1000;
		int opponentLevel = sc.RaidingLevel;

		if (opponentLevel == 0)
		{
			opponentLevel = 1;
		}

		// The gap is the player's TM level minus the opponent's level, with 0 read as 1. For
		// example, TM 5 against level 3 gives 2, so a bonus of 500. A gap of 4 or more gives 50,
		// and 0 or less gives 1000.
		rLevel -= (opponentLevel);

		// The (int)(x/2f) cast truncates, so 1001 becomes 500. The halved amounts, without the
		// bonus, are what the ServerController records as winnable.
		DMCurrencyChange = (int)(DMCurrencyChange/2f);
		sc.DMCanWin = DMCurrencyChange;

		DMCollected = DMCurrencyChange;

		GoldCurrencyChange = (int)(GoldCurrencyChange/2f);
		sc.GoldCanWin = GoldCurrencyChange;

		GoldCollected = GoldCurrencyChange;

		if (rLevel >= 4)
		{
			DMgoldadded = 50;
		}
		else if (rLevel == 3)
		{
			DMgoldadded = 250;
		}
		else if (rLevel == 2)
		{
			DMgoldadded = 500;
		}
		else if( rLevel == 1)
		{
			DMgoldadded = 900;
		}

		DMGoldChange = DMgoldadded;

		DMCurrencyChange += DMgoldadded;
		GoldCurrencyChange += DMgoldadded;

		availableGold.text = GoldCurrencyChange.ToString();
		availableDM.text = DMCurrencyChange.ToString();
		availableTrophies.text = sc.GetTrophyChange(sc.rankedSkill,sc.RaidingSkill,true).ToString();
		defeatedTrophies.text = sc.GetTrophyChange(sc.rankedSkill,sc.RaidingSkill,false).ToString();
		Debug.Log("Player rank is: " + sc.rankedSkill + " opp skill is: " + sc.RaidingSkill);
		Debug.Log("If you lose you gain " + availableTrophies.text + " and you lose " + defeatedTrophies.text);
	}

	/// <summary>
	/// TMLevel must be a valid index into raidCosts.
	/// </summary>
	public void SetRaidCost(int TMLevel)
	{
		raidCost = raidCosts[TMLevel];
		raidCostLabel.text = raidCost.ToString();
		Debug.Log("Setting Raid Cost to: " + raidCost);
	}
	
	private void LoadRaid()
	{
		Debug.Log("Finding Raid Match From MPRaidManager");
		GameObject ServerController = GameObject.Find("ServerController");
		ServerController.GetComponent<ServerController>().FindRaidingMatch(true);
	}


	/// <summary>
	/// Only checks the Dark Matter balance; the charge itself is taken by ChargeRaidCost.
	/// </summary>
	private void CheckSale()
	{
		if (ItemManager.Instance.GetDarkMatter() >= raidCost)
		{
			LoadRaid();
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
			needMore.SendMessage("SetItemsCost", raidCost);
			needMore.SendMessage("UpdateWindow");
		}
	}
	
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

	public void ChargeRaidCost()
	{
		ItemManager.Instance.SpendDarkMatter(raidCost);
	}

	/// <summary>
	/// Tweens the panel over 0.5 s to x -185 to tuck it away, or back to x 0, and points the arrow
	/// the other way.
	/// </summary>
	private void SlidePanel()
	{
		if (panelIsOut)
		{
			HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(-185, 400, 0));
			arrowSprite.spriteName = "arrow-right";
		}
		else
		{
			HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(0, 400));
			arrowSprite.spriteName = "arrow-left";
		}
		panelIsOut = !panelIsOut;
	}

	private void SlidePanel(bool showPanel)
	{
		if (!showPanel)
		{
			HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(-185, 400, 0));
			arrowSprite.spriteName = "arrow-right";
		}
		else
		{
			HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(0, 400));
			arrowSprite.spriteName = "arrow-left";
		}
		panelIsOut = !panelIsOut;
	}
}
