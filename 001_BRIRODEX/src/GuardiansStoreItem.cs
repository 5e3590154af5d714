/*
 * Shows one guardian slot in the store and handles buying it. The store calls UpdateItem, which
 * fills the labels from a CharacterItem and sets the owned and locked state from PlayerPrefs and
 * mission progress. A Buy click opens the purchase window with this object as the target. That
 * window later sends AwardItems back, which records the purchase in PlayerPrefs under the name
 * label, spends gold, and asks the store to refresh. The object name must end in _N, where N is
 * the guardian's index.
 */
using UnityEngine;

public class GuardiansStoreItem : MonoBehaviour 
{
	
	public UISprite charSprite;
	public UILabel costLabel;
	public UILabel nameLabel;
	public GuardiansStore guardianPanel;
	public UISprite selectBG;
	public UISprite ownedSprite;
	public UISprite lockedSprite;
	public UISprite costBGSprite;
	public UISprite nameBGSprite;
	public UISprite coinSprite;

	/// <summary>
	/// Local y captured in Start. Update forces the slot back to this y every frame, so only x and
	/// z can change.
	/// </summary>
	private float yLoc = 0f;
	
	private MainStorePurchaseWindow purchasePanel;
	private UpgradeWindowManager upgradePanel;
	// Use this for initialization
	void Start () 
	{
		yLoc = transform.localPosition.y;
		// Both windows are found by exact object name and must exist in the scene when Start runs.
		purchasePanel = GameObject.Find("MainStorePurchaseWindow").GetComponent<MainStorePurchaseWindow>();
		upgradePanel = GameObject.Find("MainStoreUpgradeWindow").GetComponent<UpgradeWindowManager>();

		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if(transform.localPosition.y != yLoc)
			transform.localPosition = new Vector3(transform.localPosition.x,yLoc,transform.localPosition.z);	
		
	}


	
	private void PurchaseUpgrade(bool isPremium) 
	{
		
		// Awards the item whatever isPremium holds.
		AwardItems();

	}
	
	private void AwardItems()
	{
			

		if(ownedSprite.gameObject.activeSelf)
		{
			// An already owned guardian only has its stored count raised; for example, 1 becomes
			// 2.
			int purchaseCount = PlayerPrefs.GetInt(nameLabel.text);
			PlayerPrefs.SetInt(nameLabel.text,purchaseCount+1);
			PlayerPrefs.Save();


			
		}
		else
		{
			PlayerPrefs.SetInt(nameLabel.text,1);	
			// A first purchase also marks the guardian's default weapon as owned. The weapon is
			// found through the store, using the index after the underscore in this object's name.
			PlayerPrefs.SetInt(guardianPanel.GetDefaultWeapon(System.Convert.ToInt16(name.Split('_')[1])),1);
			PlayerPrefs.Save();
		}					
		// costLabel text must parse as an integer. UpdateItem sets it from guardian.price.
		ItemManager.Instance.SpendGold(System.Convert.ToInt32(costLabel.text));

		
		
		GameObject.Find("StorePanel").SendMessage("UpdateCurrency");
		// The grandparent is expected to be the store, whose UpdateItems redraws every slot.
		transform.parent.parent.SendMessage("UpdateItems");			
	}
	
	
	private void HandleClick(string name)
	{
		switch(name)
		{
			case "Buy":
				// Passes this object so the purchase window can send AwardItems back once the
				// player can pay. Passing "coin" makes the window treat the price as Gold.
				purchasePanel.UpdateWindow(nameLabel.text, charSprite.spriteName, costLabel.text, gameObject, "coin");
				break;
			case "Select":
				
				SelectItem();
		
				

				break;
			
			default:
				
				break;
		}
			
		
	}
	
	
	/// <summary>
	/// levelLock has the form "chapter-mission". Progress comes from the controller's furthest
	/// values in battle mode, otherwise from levelToLoad in the form "Level C-M", which defaults to
	/// "Level 1-6". The item unlocks if progress is in a later chapter, or past the mission in the
	/// same or a later chapter. For example, progress 2-5 against lock 2-3 unlocks, while progress
	/// 2-3 against lock 2-3 stays locked unless the controller's furthest values are further on.
	/// </summary>
	private bool IsLocked(string levelLock)
	{
		
		string playerLevel = "Level 1-6";
		MissionController missionController = GameObject.Find("MissionController").GetComponent<MissionController>();
		if(missionController.levelToLoad != string.Empty)
			playerLevel = missionController.levelToLoad;
		
		
			string [] unlockLevel = levelLock.Split('-');
	
		
			int requiredChapter = System.Convert.ToInt16(unlockLevel[0]);
			int requiredMission = System.Convert.ToInt16(unlockLevel[1]);
		
			int furthestChapter = 0;
			int furthestMission = 0;
		//Battle Arena
			if(missionController.m_bBattleMode)
			{
				furthestChapter = missionController.furthestChapter;
				furthestMission = missionController.furthestMission;
			
			}
		//Mission Levels
			else
			{
				string [] currentChapter = playerLevel.Split(' ');
				string [] currentMission = currentChapter[1].Split('-');
			
				furthestChapter = System.Convert.ToInt16(currentMission[0]);
				furthestMission = System.Convert.ToInt16(currentMission[1]);
			
			}
		
		
			if(furthestChapter > requiredChapter)
				return false;
		
			if(furthestMission > requiredMission && furthestChapter >= requiredChapter)
				return false;
		
			if(missionController.furthestChapter > requiredChapter)
				return false;
			
			if(missionController.furthestMission > requiredMission && missionController.furthestChapter >= requiredChapter)
				return false;
		
			return true;
		
		
	}
	

	public void UpdateItem(CharacterItem guardian)
	{
		bool hasPurchased = false;
		
		// Retro and Blackbeard count as owned even without a stored key.
		if(PlayerPrefs.HasKey(guardian.itemName) || guardian.itemName == "Retro" || guardian.itemName == "Blackbeard")
		{
			ownedSprite.gameObject.SetActive(true);
			hasPurchased = true;
		}
		
		if(ownedSprite.gameObject.activeSelf)
			transform.Find("Buy").gameObject.SetActive(false);				
		
		
		// A locked, unowned slot gets a disabled Buy collider and locked art; for example, the
		// sprite name plus "_locked".
		if(IsLocked(guardian.unlock) && !hasPurchased)
		{
			
			transform.Find("Buy").collider.enabled = false;	
			lockedSprite.gameObject.SetActive(true);
			
			costBGSprite.spriteName = "cost_bg_locked";
			nameBGSprite.spriteName = "cost_bg_locked";
			coinSprite.spriteName = "coin_locked";
		
			charSprite.spriteName = guardian.spriteName + "_locked";
		}
		else
			charSprite.spriteName = guardian.spriteName;
		
		costLabel.text = 	guardian.price.ToString();
		nameLabel.text = 	guardian.itemName;
		
	}
	
	
	public void SelectItem()
	{
		
		// Refreshes the store's ability panel for this slot's index. It then hides the previous
		// highlight and records this one, so only one highlight shows at a time.
		guardianPanel.UpdateAbility(name.Split('_')[1]);
		
		if(guardianPanel.currentSelected != null)
			guardianPanel.currentSelected.gameObject.SetActive(false);
		
		
		selectBG.gameObject.SetActive(true);
		guardianPanel.currentSelected = selectBG;
	}
	
}
