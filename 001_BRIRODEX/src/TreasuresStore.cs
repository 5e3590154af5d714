/*
 * Builds and runs the premium currency shop. TreasuresStore fills a fixed catalog of 17 bundles in
 * Awake. On Start it passes them in order to the TreasureStoreItem rows found among its children
 * and numbers each row within its currency group. On Buy, a time gem row starts a store purchase
 * through IAPManager, and any other row opens the shared purchase window. Closing the shop returns
 * to a UI chosen by the caller, or broadcasts OpenMainNav to the parent, and then refreshes
 * currency.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the shop. currencyType stays empty until UpdateItem runs, and m_IAP is assigned only
/// inside SetPrice for time gem rows.
/// </summary>
public class TreasureStoreItem : MonoBehaviour {
	
	private IAPManager m_IAP;
	private int[] spriteNumber = { 1, 1, 1 };
	
	public UILabel itemLabel;
	public UILabel amountLabel;
	public UISprite currencySprite;
	public UILabel costLabel;
	public UISprite costSprite;
	
	/// <summary>
	/// Public, but Start overwrites it with the object named MainStorePurchaseWindow.
	/// </summary>
	public MainStorePurchaseWindow purchaseWindow;
	
	Color timeGemColor;
	Color darkMatterColor;
	Color goldColor;
	
	private string currencyType = string.Empty;
	
	/// <summary>
	/// Start records the local y. Update snaps the row back to it on any frame where it differs,
	/// keeping x and z, which pins the row vertically.
	/// </summary>
	private float yLoc;
	
	void Start()
	{
		SetPrice();
		yLoc = transform.localPosition.y;
		purchaseWindow = GameObject.Find("MainStorePurchaseWindow").GetComponent<MainStorePurchaseWindow>();
	}
	
	/// <summary>
	/// Reads the store price again each time the row is shown, because Start runs only once.
	/// </summary>
	void OnEnable()
	{
		SetPrice();
	}
	
	void Update()
	{
		if(transform.localPosition.y != yLoc)
		{
			transform.localPosition = new Vector3(transform.localPosition.x,
			                                                yLoc,
			                                                transform.localPosition.z );
		}
	}
	
	public void ResetSpriteNumber()
	{
		int i = 0;
		foreach( int item in spriteNumber )
		{
			spriteNumber[ i ] = 1;
			i++;
		}
	}
	
	/// <summary>
	/// Does work only for time gem rows. It maps the object names Item_01 to Item_04 to product
	/// ids, gives any other name the fifth id, and shows the price string returned by the
	/// IAPManager on ServerController.
	/// </summary>
	void SetPrice()
	{
		if(currencyType == "timeGem")
		{
			Debug.Log("Setting price for : " + $"{gameObject.name}");
			
			m_IAP = GameObject.Find( "ServerController" ).GetComponent<IAPManager>();
			
			string productID = string.Empty;
			
			switch(gameObject.name)
			{
				case "Item_01":	productID = "ntpproductid01";	break;
				case "Item_02":	productID = "ntpproductid02";	break;
				case "Item_03":	productID = "ntpproductid03";	break;
				case "Item_04":	productID = "ntpproductid04";	break;
				default:		productID = "ntpproductid05";	break;
			}
			
			costLabel.text = m_IAP.GetPrice( productID );
		}
	}
	
	/// <summary>
	/// For a time gem row, Buy starts a store purchase keyed by object name with AwardItemsEvent as
	/// the callback, and a name outside the listed cases starts nothing. Other rows fill the shared
	/// purchase window with this row's texts, sprite and object, then move the window to the centre
	/// at a fixed depth.
	/// </summary>
	void HandleClick( string name )
	{
		if( name == "Buy" )
		{
			if(currencyType == "timeGem")
			{
				switch( gameObject.name )
				{
					case "Item_0":
						m_IAP.PurchaseProduct( "ProductID05", AwardItemsEvent );
						break;
					case "Item_01":
						m_IAP.PurchaseProduct( "ProductID01", AwardItemsEvent );
						break;
					case "Item_02":
						m_IAP.PurchaseProduct( "ProductID02", AwardItemsEvent );
						break;
					case "Item_03":
						m_IAP.PurchaseProduct( "ProductID03", AwardItemsEvent );
						break;
					case "Item_04":
						m_IAP.PurchaseProduct( "ProductID04", AwardItemsEvent );
						break;
				}
			}
			else
			{
				purchaseWindow.UpdateWindow(itemLabel.text, amountLabel.text, currencySprite.spriteName, costLabel.text, gameObject);
				purchaseWindow.transform.localPosition = new Vector3(0.0f, 0.0f, -126.5347f);
			}
		}
	}
	
	/// <summary>
	/// The reward is the leading number in amountLabel; for example, "1000 Dark Matter" splits to
	/// 1000. For dark matter and gold, the integer in costLabel is spent in time gems.
	/// Convert.ToInt32 throws if a label holds no integer there. The refresh goes to
	/// MPEditorUI(Clone) in the "MP Editor" scene and to the Store-tagged object everywhere else.
	/// </summary>
	void AwardItems()
	{
		switch( currencyType )
		{
			case "timeGem":
				ItemManager.Instance.AddTimeGems( System.Convert.ToInt32(amountLabel.text.Split(' ')[0]) );
				break;
			case "darkMatter":
				ItemManager.Instance.AddDarkMatter( System.Convert.ToInt32(amountLabel.text.Split(' ')[0]) );
				ItemManager.Instance.SpendTimeGem( System.Convert.ToInt32(costLabel.text) );
				break;
			case "gold":
				ItemManager.Instance.AddGold( System.Convert.ToInt32(amountLabel.text.Split(' ')[0]) );
				ItemManager.Instance.SpendTimeGem( System.Convert.ToInt32(costLabel.text) );
				break;
		}
		
		if( Application.loadedLevelName == "MP Editor" )
		{
			GameObject mpEditorUI = GameObject.Find( "MPEditorUI(Clone)" );
			
			if( mpEditorUI != null )
			{
				mpEditorUI.BroadcastMessage( "UpdateCurrency", SendMessageOptions.DontRequireReceiver );
			}
		}
		else
		{
			GameObject.FindGameObjectWithTag( "Store" ).SendMessage( "UpdateCurrency", SendMessageOptions.DontRequireReceiver );
		}
	}

	/// <summary>
	/// Purchase callback. Time gems are added only when the result is SUCCESS. The dark matter and
	/// gold branches log GA and Flurry events with the amount, then add the reward and spend the
	/// time gem cost.
	/// </summary>
	void AwardItemsEvent( IAPManager.purchaseResult result )
	{
		switch(currencyType)
		{
			case"timeGem":
				if(result == IAPManager.purchaseResult.SUCCESS)
				{
					ItemManager.Instance.AddTimeGems(System.Convert.ToInt32(amountLabel.text.Split(' ')[0]));
				}
				break;
			case"darkMatter":
				GA.API.Design.NewEvent("Purchase: Dark Matter: " + System.Convert.ToInt32(amountLabel.text.Split(' ')[0]));
				FlurryBinding.logEvent("Purchase: Dark Matter: " + System.Convert.ToInt32(amountLabel.text.Split(' ')[0]), false);
				ItemManager.Instance.AddDarkMatter(System.Convert.ToInt32(amountLabel.text.Split(' ')[0]));
				ItemManager.Instance.SpendTimeGem(System.Convert.ToInt32(costLabel.text));
				break;
			case"gold":
				GA.API.Design.NewEvent("Purchase: Gold: " + System.Convert.ToInt32(amountLabel.text.Split(' ')[0]));
				FlurryBinding.logEvent("Purchase: Gold: " + System.Convert.ToInt32(amountLabel.text.Split(' ')[0]), false);
				ItemManager.Instance.AddGold(System.Convert.ToInt32(amountLabel.text.Split(' ')[0]));
				ItemManager.Instance.SpendTimeGem(System.Convert.ToInt32(costLabel.text));
				break;
		}
		
		// Refreshes the currency labels on the Store-tagged object. No receiver is required.
		GameObject.FindGameObjectWithTag("Store").SendMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Fills the row from a catalog entry. spriteNumber is the index within the currency group, so
	/// the third gold row, at index 2, gets sprite "coin2". For dark matter and gold, the cost icon
	/// sits at the cost label's x plus 10, plus the printed width of the amount text, plus half the
	/// icon's x scale, at y -9.
	/// </summary>
	public void UpdateItem(TreasuresStore.TreasureItem item, int spriteNumber)
	{
		currencyType = item.currencyType;
		costSprite.gameObject.SetActive(true);
		
		switch(item.currencyType)
		{
			case "timeGem":
				itemLabel.text = $"{item.bundleName}";
				amountLabel.text = $"{item.rewardAmount}" + " Time Gems";
				currencySprite.spriteName = $"{item.currencyType}" + $"{spriteNumber}";
				break;
			case "darkMatter":
				itemLabel.text = $"{item.bundleName}";
				amountLabel.text = $"{item.rewardAmount}" + " Dark Matter";
				Vector2 size = costLabel.font.CalculatePrintedSize(amountLabel.text, true, UIFont.SymbolStyle.None);
				
				costSprite.transform.localPosition = new Vector3(costLabel.transform.localPosition.x + 10.0f + size.x + (costSprite.transform.localScale.x / 2.0f),
				                                                 -9.0f,
				                                                 costSprite.transform.localPosition.z);
				currencySprite.spriteName = "darkOrb" + $"{spriteNumber}";
				break;
			case "gold":
				itemLabel.text = $"{item.bundleName}";
				amountLabel.text = $"{item.rewardAmount}" + " Gold";
				Vector2 size2 = costLabel.font.CalculatePrintedSize(amountLabel.text, true, UIFont.SymbolStyle.None);
				
				costSprite.transform.localPosition = new Vector3(costLabel.transform.localPosition.x + 10.0f + size2.x + (costSprite.transform.localScale.x / 2.0f),
				                                                 -9.0f,
				                                                 costSprite.transform.localPosition.z);
				currencySprite.spriteName = "coin" + $"{spriteNumber}";
				break;
		}
		
		
		// Any cost type other than "timeGem" shows as a dollar price with its icon hidden; for
		// example, 4.99 becomes "$4.99". Time gem costs show the number alongside the timeGem
		// icon.
		if(item.costType != "timeGem")
		{
			costSprite.gameObject.SetActive(false);
			costLabel.text = "$" + item.cost;
		}
		else
		{
			costLabel.text = $"{item.cost}";
			costSprite.spriteName = "timeGem";
		}
	}
}

public class TreasuresStore : MonoBehaviour {
	
	public TreasureStoreItem[] itemHandlers;
	
	/// <summary>
	/// The catalog in display order. Its entries are grouped by currency, and UpdateItems relies on
	/// that grouping to number rows within each group.
	/// </summary>
	List<TreasureItem> items = new List<TreasureItem>();
	
	int currentSet;
	
	UITable table;
	UIGrid grid;
	UIDraggablePanel panel;
	/// <summary>
	/// SetReturnUI sets this before the panel opens, and every close clears it, so a later open
	/// without it falls back to OpenMainNav.
	/// </summary>
	GameObject returnUI;
	GameObject disableUI;
	/// <summary>
	/// cost is in dollars when costType is "money" and is a time gem count when costType is
	/// "timeGem".
	/// </summary>
	public class TreasureItem
	{
		public int rewardAmount;
		public string currencyType;
		public float cost;
		public string costType;
		public string bundleName;
		public TreasureItem( int _reward, string _type, float _cost, string _costType, string _bundleName )
		{
			rewardAmount = _reward;
			currencyType = _type;
			cost = _cost;
			costType = _costType;
			bundleName = _bundleName;
		}
	}
	
	/// <summary>
	/// Back and Close both close the panel. Any other name only writes a log line.
	/// </summary>
	void HandleClick( string name )
	{
		switch( name )
		{
			case "Back":
				ClosePanel();
				break;
			case "Close":
				ClosePanel();
				break;
			default:
				Debug.Log("AW YEAH BOI");
				break;
		}	
	}
	
	public void SetReturnUI( GameObject ui_GO )
	{
		returnUI = ui_GO;
	}
	
	public void DisableUI( GameObject ui_Disable )
	{
		disableUI = ui_Disable;
	}
	
	/// <summary>
	/// Restores whatever opened the panel. If returnUI is set, it gets a currency refresh and is
	/// reactivated; otherwise the parent and its children receive OpenMainNav. The panel then hides
	/// itself, asks its parent to refresh currency, resets the row sprite numbers and clears both
	/// stored references.
	/// </summary>
	void ClosePanel()
	{
		if(returnUI != null)
		{
			returnUI.SendMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
			returnUI.SetActive(true);
		}
		else
		{
			transform.parent.BroadcastMessage("OpenMainNav", SendMessageOptions.DontRequireReceiver);
		}
		gameObject.SetActive( false );
		transform.parent.SendMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
		foreach( TreasureStoreItem item in itemHandlers )
		{
			item.ResetSpriteNumber();
		}
		returnUI = null;
		
		if(disableUI != null)
		{
			disableUI.SetActive(false);
			disableUI = null;
		}
	}
	void UpdateCurrency()
	{
		// Unlike the other messages in this class, this one requires a receiver on the parent.
		transform.parent.SendMessage( "UpdateCurrency" );
	}
	
	
	// Use this for initialization
	void Awake()
	{
		// Gathers the components in Awake so that UpdateItems can use them in Start. itemHandlers
		// comes from GetComponentsInChildren in hierarchy order.
		table = GetComponentInChildren<UITable>();
		grid = GetComponentInChildren<UIGrid>();
		panel = GetComponentInChildren<UIDraggablePanel>();
		itemHandlers = GetComponentsInChildren<TreasureStoreItem>();
		
		itemHandlers.OrderBy( name => name );
		
		// Five bundles bought with money come first, then six dark matter and six gold bundles
		// priced in time gems. Each group must stay contiguous for the numbering in UpdateItems.
		items.Add( new TreasureItem( 300, "timeGem", 2.99f, "money", "Pocketful of Time Gems" ) );
		items.Add( new TreasureItem( 600, "timeGem", 4.99f, "money", "Pouch of Time Gems" ) );
		items.Add( new TreasureItem( 1200, "timeGem", 9.99f, "money", "Sack of Time Gems" ) );
		items.Add( new TreasureItem( 2400, "timeGem", 19.99f, "money", "Case of Time Gems" ) );
		items.Add( new TreasureItem( 6000, "timeGem", 49.99f, "money", "Crate of Time Gems" ) );
		items.Add( new TreasureItem( 1000, "darkMatter", 10, "timeGem", "Subatomic Pack" ) );
		items.Add( new TreasureItem( 6000, "darkMatter", 50, "timeGem", "Planetary Pack" ) );
		items.Add( new TreasureItem( 10000, "darkMatter", 75, "timeGem", "Solar System Pack" ) );
		items.Add( new TreasureItem( 25000, "darkMatter", 170, "timeGem", "Galaxy Pack" ) );
		items.Add( new TreasureItem( 50000, "darkMatter", 310, "timeGem", "Universe Pack" ) );
		items.Add( new TreasureItem( 100000, "darkMatter", 500, "timeGem", "Multiverse Pack") );
		items.Add( new TreasureItem( 1000, "gold", 10, "timeGem", "Piggy Bank of Gold" ) );
		items.Add( new TreasureItem( 6000, "gold", 50, "timeGem", "Sea Chest of Gold" ) );
		items.Add( new TreasureItem( 10000, "gold", 75, "timeGem", "Canoe Full of Gold" ) );
		items.Add( new TreasureItem( 25000, "gold", 170, "timeGem", "Wagonload of Gold" ) );
		items.Add( new TreasureItem( 50000, "gold", 310, "timeGem", "Longship of Gold" ) );
		items.Add( new TreasureItem( 100000, "gold", 500,  "timeGem", "Pyramid of Gold" ) );
	}
	void Start ()
	{
		UpdateItems();
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	/// <summary>
	/// Walks the rows and the catalog together: i indexes both, and j restarts at 0 whenever the
	/// currency type changes. With this catalog, rows 0 to 4 get j 0 to 4, row 5 (the first dark
	/// matter row) gets 0, and row 11 (the first gold row) gets 0. If there are more rows than
	/// catalog entries, items[i] throws.
	/// </summary>
	void UpdateItems()
	{
		int i = 0;
		int j = 0;
		string previousType = "timeGem";
		
		
		foreach( TreasureStoreItem item in itemHandlers )
		{
			Debug.Log($"{items[i].currencyType}" + " | " + $"{previousType}");
			
			if(items[i].currencyType != previousType)
			{
				previousType = items[i].currencyType;
				j = 0;
			}
			item.UpdateItem(items[i], j);
			i++;
			j++;
		}
		
		// Resets the draggable panel's scroll position once every row is filled.
		panel.ResetPosition();
	}
}
