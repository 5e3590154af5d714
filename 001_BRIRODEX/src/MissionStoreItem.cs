using UnityEngine;

//! @brief Holds information about a store item slot
public class MissionStoreItem : MonoBehaviour {
	
	public MissionItem m_Item;				//The missions stored there
	public MissionItem refreshItem;			//This will be used for checking empty slots
	public MissionStoreManager shopManager;       //!< Reference to the careers store manager
	public UISprite imageSprite;  
	public UILabel itemLabel;
	public UILabel costLabel; 
	public UILabel quantity;
	public UISprite usesCircle;  
	
	void Start () {
		
	}
	
	void Update () {
	}
	
	/// <summary>
	/// m_Item must be set before this is called. A quantity of 0 turns the uses circle red.
	/// </summary>
	public void UpdateItem()
	{
		if(m_Item.itemType == "Damage")
		{
			transform.FindChild("itemHighlight").GetComponent<UISprite>().spriteName = "damageSideArm"; 
		}
		imageSprite.spriteName = m_Item.spriteName; 
		imageSprite.MakePixelPerfect(); 
		itemLabel.text = m_Item.itemName; 
		costLabel.text = m_Item.price.ToString();
		quantity.text = m_Item.quantity.ToString(); 
		if(quantity.text == "0")
		{
			usesCircle.spriteName = "usesCircle_red"; 
		} else
		{
			usesCircle.spriteName = "usesCircle"; 
		}
	}
	
	void HandleClick(string name)
	{
		if(name == "Info")
	    {
			shopManager.OpenInfoScreen( m_Item ); 
	    }
	
   		// The slot index comes from the object name after the first underscore, so the name must
   		// look like "Slot_2", or parsing throws.
   		if(name == "Purchase")
		{
			if(Application.loadedLevelName == "Level 1-1") // TUTORIAL
			{
				// TUTORIAL: Check for tutorial step if we're in the tutorial
				GameObject tutorial = GameObject.FindGameObjectWithTag("Tutorial");
				if(tutorial!=null)
				{
					TutorialManager tm = tutorial.GetComponent<TutorialManager>();
					if(tm!= null)
					{
						// During the AddGrenade step only the grenade can be added, and that tap
						// advances the tutorial.
						if(tm.GetCurrentStep().m_Action == TutorialStep.TutorialAction.AddGrenade)
						{
							if(m_Item.itemName == "Grenade") { 
								shopManager.AddItemToBuy(m_Item, int.Parse(gameObject.name.Split('_')[1])); // Add item to the store slot we tapped
								tm.NextPage();// Update the tutorial step to the next or final page
							}
						} else if (tm.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PurchaseGrenade)
						{// Don't let you purchase any grenades if you've already unlocked a grenade 
							//(Just stop trying to purchase and then it will say select and cancel)
						} else
						{
							// On other tutorial steps only the grenade can be added, and the
							// tutorial does not advance.
							if(m_Item.itemName == "Grenade") { 
								shopManager.AddItemToBuy(m_Item, int.Parse(gameObject.name.Split('_')[1])); // Add item to the store slot we tapped
							}
						}
					}
				} else // If there is no tutorial
					{
						shopManager.AddItemToBuy(m_Item, int.Parse(gameObject.name.Split('_')[1])); // Add item to the store slot we tapped
					}
			} else
			{
				shopManager.AddItemToBuy(m_Item, int.Parse(gameObject.name.Split('_')[1])); // Add item to the store slot we tapped
			}
		}
	}
}
