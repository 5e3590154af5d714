/*
 * Runs the store's purchase confirmation popup in two modes. One UpdateWindow overload fills the
 * item container for purchases priced in gold, dark matter or time gems. The other fills the
 * treasure container for bundles whose amount text names the currency. Both remember the cost and
 * the requesting panel. On Purchase, CheckSale compares the player's balance from ItemManager with
 * the cost, then either sends AwardItems to that panel or opens a NeedMorePanel. The window is
 * shown and hidden by moving it between y 0 and y -800.
 */
using UnityEngine;




public class MainStorePurchaseWindow : MonoBehaviour 
{
	
	public GameObject itemCon;
	public GameObject treasureCon;
	public GameObject popupDarkener;
	public UISprite purchaseSprite;
	
	/// <summary>
	/// Object that opened the window. It receives AwardItems when the player can pay.
	/// </summary>
	private GameObject purchasingPanel;
	private GameObject itemContainer;
	private string currencyType;
	/// <summary>
	/// Cost from the last UpdateWindow call. It is compared with balances and truncated to int for
	/// the NeedMorePanel.
	/// </summary>
	private double itemCost;
	
	/// <summary>
	/// Created by SpawnNeedMore on first need and reused afterwards.
	/// </summary>
	private GameObject needMore;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
		
	}
	
	private void HandleClick(string name)
	{
		switch(name)
		{
			case "Purchase":
				
				CheckSale();
				
				break;
			case "Close":
				
				ClosePanel();
				
				break;
			
			default:
				
				break;
		}
			
		
	}
	
	
	
	
	private void CheckSale()
	{

		// An active treasure container marks a bundle sale. This branch checks only the time gem
		// balance, whatever currencyType holds, and closes the window whether or not the sale
		// succeeds.
		if(treasureCon.activeSelf)
		{
			if(ItemManager.Instance.GetTimeGems() >= itemCost)
			{
				purchasingPanel.SendMessage("AwardItems");
			}
			else
			{
				SpawnNeedMore();
				needMore.SendMessage("SetPurchasePanel",this.gameObject);		
				needMore.SendMessage("SetCurrency","Time Gems");
				needMore.SendMessage("SetItemsCost",(int)itemCost);
				
				needMore.SendMessage("UpdateWindow");

				
			}
			
			
			ClosePanel();		
		}
		else
		{
			
			bool hasPurchased = false;
			
			Debug.Log(currencyType);
			
			// currencyType must match one of these names exactly. Any other value leaves
			// hasPurchased false and shows the NeedMorePanel.
			switch(currencyType)
			{
				case "Gold":
					if(ItemManager.Instance.GetGold() >= itemCost)
						hasPurchased = true;
					break;
				
				case "Dark Matter":
					if(ItemManager.Instance.GetDarkMatter() >= itemCost)
						hasPurchased = true;
					break;
				
				case "Time Gems":
					if(ItemManager.Instance.GetTimeGems() >= itemCost)
						hasPurchased = true;
					break;
				
			
				default:
				
				break;
			}
			
			
			if(hasPurchased)
			{
				purchasingPanel.SendMessage("AwardItems");
				ClosePanel();
			}
			else
			{
				// Unlike the bundle branch, the window stays open when the player cannot pay.
				SpawnNeedMore();
				needMore.SendMessage("SetPurchasePanel",this.gameObject);		
				needMore.SendMessage("SetCurrency",currencyType);
				needMore.SendMessage("SetItemsCost",(int)itemCost);
				needMore.SendMessage("UpdateWindow");
				
			}
			
			
			
			
		}
		
	}
	
	private void SpawnNeedMore()
	{
		
		// Loads HUD/NeedMorePanel only while none exists. The new panel is parented under the
		// object tagged HUDCamera at unit scale, and its children receive CheckParent.
		if(needMore == null)
		{
			
			GameObject tempObject = Resources.Load("HUD/NeedMorePanel") as GameObject;
			needMore = Instantiate(tempObject,Vector3.zero,Quaternion.identity) as GameObject;

			needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
			needMore.transform.localScale = Vector3.one;
		
			needMore.BroadcastMessage("CheckParent",SendMessageOptions.DontRequireReceiver);
			

			
			needMore.name = "NeedMorePanel";
		

			
		}

	}
	
	public void UpdateWindow(string itemName, string spriteName, string cost, GameObject panel, string purchaseSpriteName)
	{
		
		AnimateIn();
		popupDarkener.SetActive(true);
		
	
		
		// cost must be an integer string here; for example, "250" gives itemCost 250.
		itemCost = System.Convert.ToInt32(cost);
		purchasingPanel = panel;
		
		itemCon.SetActive(true);
		
		itemCon.transform.Find("itemSprite").GetComponent<UISprite>().spriteName = spriteName;
		itemCon.transform.Find("itemNameLabel").GetComponent<UILabel>().text = itemName;
		itemCon.transform.Find("Purchase").Find("Cost").GetComponent<UILabel>().text = cost;
		
		Debug.Log(spriteName);
		
		purchaseSprite.spriteName = purchaseSpriteName;

		
		// Maps the sprite name to the currency name CheckSale expects; for example, coin becomes
		// Gold. An unknown sprite keeps currencyType from the previous call.
		switch(purchaseSpriteName)
		{
			case "coin":
				currencyType = "Gold";
				purchaseSprite.transform.localScale = new Vector3(64,64,1);
				purchaseSprite.transform.localPosition = new Vector3(50,5,0);
			
				break;
			
			case "darkOrb":
				currencyType = "Dark Matter";
				purchaseSprite.transform.localScale = new Vector3(64,64,1);
				purchaseSprite.transform.localPosition = new Vector3(50,5,0);
				break;
			
			case "timeGem":
				currencyType = "Time Gems";
				purchaseSprite.transform.localScale = new Vector3(50,64,1);
				purchaseSprite.transform.localPosition = new Vector3(50,10,0);
			
				break;

			default:
				
				break;
		}
			
		
	}
	
	public void UpdateWindow(string itemName, string itemAmount, string spriteName, string cost, GameObject panel )
	{
		
		AnimateIn();
		
		// For a price with a dollar sign, only the part after the sign is parsed, and the sign is
		// put back for display; for example, "$4.99" gives itemCost 4.99.
		if(cost.Contains("$"))
		{
			cost = cost.Split('$')[1];	
			itemCost = System.Convert.ToDouble(cost);
			
			cost = "$" +cost;
		}
		else
		{
			
			itemCost = System.Convert.ToDouble(cost);
		}

		// The currency is every word after the first in itemAmount; for example, "500 Time Gems"
		// gives "Time Gems". The Substring below trims the trailing space, so itemAmount needs at
		// least two words or it throws.
		var symbols  = itemAmount.Split(' ');
		currencyType = string.Empty;
		
		for(int i = 1; i < symbols.Length;i++)
		{
			currencyType += symbols[i];
			currencyType += " ";
		}
		
		currencyType = currencyType.Substring(0,currencyType.Length-1);
		
		
		popupDarkener.SetActive(true);
		popupDarkener.transform.localPosition = new Vector3(0,0,-125);
		
		
		purchasingPanel = panel;
		
		treasureCon.SetActive(true);
		
		
		treasureCon.transform.Find("itemSprite").GetComponent<UISprite>().spriteName = spriteName;
		treasureCon.transform.Find("itemNameLabel").GetComponent<UILabel>().text = itemName;
		treasureCon.transform.Find("itemAmountLabel").GetComponent<UILabel>().text = itemAmount;
		treasureCon.transform.Find("Purchase").Find("Cost").GetComponent<UILabel>().text = cost;
		
		// A decimal price marks a real-money cost, so the time gem icon is hidden.
		if(cost.Contains("."))
		{
			treasureCon.transform.Find("Purchase").Find("timeGem").gameObject.SetActive(false);
		}
	}
	
	
	
	/// <summary>
	/// Hides both containers, so the next UpdateWindow call alone decides which branch CheckSale
	/// takes.
	/// </summary>
	private void ClosePanel()
	{
		AnimateOut();
		popupDarkener.SetActive(false);
		itemCon.SetActive(false);
		treasureCon.SetActive(false);
		
	}
	
	
	private void AnimateIn()
	{
		Debug.Log("Animate In");	
		transform.localPosition = new Vector3(0,0,transform.localPosition.z);
	}
	
	private void AnimateOut()
	{
		Debug.Log("Animate Out");
		// Moves the window 800 units below centre rather than deactivating it.
		transform.localPosition = new Vector3(0,-800,transform.localPosition.z);
		
	}
	
}
