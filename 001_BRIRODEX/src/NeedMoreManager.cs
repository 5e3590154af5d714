using UnityEngine;

public class NeedMoreManager : MonoBehaviour
{
	
	public UILabel missingLabel;
	public UILabel header;
	public UISprite currencyImage;
	public UILabel costLabel;
	public UISprite costSprite;
	public GameObject container;
	
	public Collider popupDarkener;
	
		
	//used to populate the store if the player clicks yes
	private GameObject[] storePanels;
	
	//used for after the player is awarded time gems
	private GameObject purchasePanel;
	
	private int itemsCost;
	private string currency;
	private int valueDifference;
	
	//how much time gems it will cost to buy the number of needed items
	private int cost;
	
	public bool	isRevive;
	
	public GameObject _timeGemIcon;
	
	void Start()
	{
		storePanels = GameObject.FindGameObjectsWithTag("Store");
		
		UIAnchor[] uiAnchors = transform.GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor uiAnchor in uiAnchors)
		{
			uiAnchor.uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void SetPurchasePanel (GameObject pPanel)
	{
		purchasePanel = pPanel;
	}
	
	void SetIsRevive (bool bState)
	{
		isRevive = bState;
	}
	
	void SetItemsCost (int _amount)
	{
		itemsCost = _amount;
	}
	
	void SetCurrency (string curType)
	{
		currency = curType;
	}
	
	
	void HandleClick(string name)
	{
		switch (name)
		{
		case "Close":
			ClosePanel();
			break;
		
		case "Buy":
			//just want to click btn and advance to store if player doesnt want to get currency
			if (costLabel.text != "Enter Shop")
			{
				//award items if player has sufficient time gems
				CheckPurchase();
			}
			else
			{
				foreach(GameObject storePanel in storePanels)
				{
					storePanel.SendMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
					storePanel.SendMessage("OpenTreasures", SendMessageOptions.DontRequireReceiver);
				}
				purchasePanel.SendMessage("ClosePanel", SendMessageOptions.DontRequireReceiver);
				
				ClosePanel(); //close existing popup window	
			}
			
			break;
		
		default:
			Debug.Log (name + " doesn't have a function in HandleClick");
			break;
		}
	}
	
	void ClosePanel()
	{
		
		// Moves the popup off screen before the object is destroyed. The placeholder text is
		// restored so that Replace in UpdateWindow finds its markers.
		container.transform.localPosition = new Vector3(0,900, -50);
		popupDarkener.enabled = false; 
			
		//resets the wndow for the next use
		header.text = "Not Enough " + "?Currency";
		missingLabel.text = "Buy the Missing " + "\n " + "?Amount" + " " + "\n" + "?Currency";
		
		Destroy(gameObject);
	}
	
	void GetCost()
	{
		//check to see how big difference there is between value and available
		int timeGemBalance = ItemManager.Instance.GetTimeGems();	
				
		// valueDifference is set only for the three known currencies; any other keeps the value
		// from the last call.
		if (currency == "Gold")
		{
			valueDifference = itemsCost - ItemManager.Instance.GetGold();
		}
		else if (currency == "Dark Matter")
		{
			valueDifference = itemsCost - ItemManager.Instance.GetDarkMatter();
		}
		else if (currency == "Time Gems")
		{
			valueDifference = itemsCost - timeGemBalance;
		}
		
		float modifier = 1.0f;
		
		//changes modifier depending on rarity of currency
		if (currency != "Time Gems")
		{				
			float rarityFactor = 0.0f;		
			float basePercentage = 0.01f;	
			modifier =  0.01f;	
					
			//rarity increases as currency value increases meaning you will have to pay more for some rare currency.
			//then than more common currency
		
			//we want all rarities to be equal in the amount of time gems to buy, but to do this we have to adjust 
			//the modifier (percentage of currency to determine cost) depending on where the % lands to keep things 
			//somewhat balanced
			if (valueDifference > 1000)
			{
				rarityFactor = 10000f;
			}
			if (valueDifference > 10000)
			{
				rarityFactor = 100000f;
				basePercentage = 0.0075f;
			}
			if (valueDifference > 100000)
			{
				rarityFactor = 1000000;
				basePercentage = 0.005f;
			}
			
			// At a difference of 1000 or less the rarity factor stays 0 and this gives infinity,
			// which the 1% rule below overrides. A difference of 0 gives NaN and is also
			// overridden.
			float percent = rarityFactor / valueDifference;
			percent = 0.0025f / percent;
			modifier = basePercentage - percent;
			
			//if difference is small enough that just returning a small percentage will be to low for the 
			//player to afford, we make the calculation based on 1%
			if (valueDifference <= 1000)
				modifier = 0.01f;
			//if the value is large, we add a ceiling to the modifier value
			if (valueDifference > 1000000)
				modifier = 0.0025f;
		}
		
		Debug.Log("Modifier: " + modifier);
		
		// A negative difference, where the player already has enough, rounds below 1 and is raised
		// to 1 by the next step.
		cost =  Mathf.RoundToInt(valueDifference  * modifier);
		
		//don't want to ever give the player free currency, so set to 1 if cost percentage is 0
		if (cost < 1)
			cost = 1;
	}
	
	void CheckPurchase()
	{
		//check time gems
		if (ItemManager.Instance.GetTimeGems() >= cost)
		{
			//just do the buy
			AwardItems();
			ClosePanel();
			if (_timeGemIcon != null)
				_timeGemIcon.SetActive (false);
		}
		//change to store window to buy time gems
		else
		{
			//hide currency and cost stuff to only have Time Gem Icon
			costSprite.gameObject.SetActive(false);
			currencyImage.gameObject.SetActive(false);
			
			//modify messaging so that it advises player to get time gems
			header.text = "Not Enough Time Gems";
			missingLabel.text =  "Do you want to get more Time Gems?";
			
			//modify sprites and inner labels to show we can buy time gems
			currencyImage.spriteName = "timeGem";
			
			// Later Buy clicks compare against this exact text to switch to the shop path, so the
			// text must match the check in HandleClick.
			costLabel.text = "Enter Shop";
			if (_timeGemIcon != null)
				_timeGemIcon.SetActive (true);
		}
	}

	/// <summary>
	/// Grants exactly the missing amount, not a rounded bundle. Time Gems have no case here, so
	/// nothing is granted or spent for them.
	/// </summary>
	void AwardItems()
	{
		switch (currency)
		{
		case "Dark Matter":
			ItemManager.Instance.AddDarkMatter(valueDifference);
			ItemManager.Instance.SpendTimeGem(cost);
			// A revive purchase tells the caller to go on with the revive. purchasePanel must have
			// been set through SetPurchasePanel before this point.
			if (isRevive)
				purchasePanel.SendMessage ("RevivePurchased");			
			break;
			
		case "Gold":
			ItemManager.Instance.AddGold(valueDifference);
			ItemManager.Instance.SpendTimeGem(cost);
			break;
		}
		
		//update sale flags
		purchasePanel.SendMessage("CheckSale", false);
					
		//close the "Need More Currency" popup
		ClosePanel();
	}
	
	void UpdateWindow()
	{
		//update window
		//Make popwindow visible;
		popupDarkener.enabled = true;
		// UpdateWindow is the entry point once currency and cost have been set; GetCost has to run
		// before the labels are filled in.
		container.transform.localPosition = new Vector3(0,0, -150);
		
		GetCost();
		
		if (currency == "Time Gems")
		{
			//hide currency and cost stuff to only have Time Gem Icon
			costSprite.gameObject.SetActive(false);
			currencyImage.gameObject.SetActive(false);
			
			//modify messaging so that it advises player to get time gems
			header.text = "Not Enough Time Gems";
			missingLabel.text =  "Do you want to get more Time Gems?";
			
			//modify sprites and inner labels to show we can buy time gems
			currencyImage.spriteName = "timeGem";
			
			costLabel.text = "Enter Shop";
			
			if (_timeGemIcon != null)
				_timeGemIcon.SetActive (true);
		}
		else
		{
			//get localized strings
			header.text = header.text.Replace("?Currency", currency);
			missingLabel.text = missingLabel.text.Replace("?Amount", valueDifference.ToString());
			missingLabel.text = missingLabel.text.Replace ("?Currency", currency);
			
			//updates the cost text box and currency text box
			costLabel.text = cost.ToString();
			if (_timeGemIcon != null)
				_timeGemIcon.SetActive (false);
		}
		
		switch (currency)
		{
		case "Time Gems":
			currencyImage.spriteName = "timeGem";
			break;
		case "Dark Matter":
			currencyImage.spriteName = "darkOrb";
			break;
		case "Gold":
			currencyImage.spriteName = "coin";
			break;
				
		default:
			break;
		}
		
		currencyImage.MakePixelPerfect();
	}
}
