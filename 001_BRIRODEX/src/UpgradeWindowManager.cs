/*
 * Drives an upgrade popup: callers store item data through the Set methods, then UpdateWindow
 * slides the panel in and fills the cost, icon, currency, level digits and info text from those
 * fields. Clicks arrive by name in HandleClick: Close slides the panel out and resets it, and
 * Purchase runs CheckSale. CheckSale compares the cost with the ItemManager balance, then either
 * messages itemPanel to buy or fills a NeedMorePanel with the currency and cost. ResetWindow
 * re-enables both level digits and restores the default atlas that SetAtlas may have replaced.
 */
using UnityEngine;

public class UpgradeWindowManager : MonoBehaviour {
    public GameObject itemPanel;
    public UISprite levelSprite1;
    public UISprite levelSprite2;
    public UISprite itemSprite;
    public UILabel infoLabel;
    public UILabel costLabel;
    public UISprite currencySprite;
    /// <summary>
    /// Holds the NeedMorePanel that was found in the scene or spawned by SpawnNeedMore; it is
    /// looked up again on each unaffordable purchase.
    /// </summary>
    private GameObject needMore;
    public UIAtlas[] itemAtlas;

    protected string itemType;
    protected int curLevel;
    protected string itemName;
    protected string itemSpriteName = string.Empty;
    protected string infoString = string.Empty;
    protected int cost;

    public GameObject popupDarkener;

    public string currency;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetItemName(string _itemName)
	{
		itemName = _itemName;
	}
	
	public void SetSprite(string _spriteName)
	{
		itemSpriteName = _spriteName;
	}
	
	public void SetInfoString(string info)
	{
		infoString = info;
	}

	public void SetCost(int amount)
	{
		cost = amount;
	}
	
	public void SetLevel(int level)
	{
		curLevel = level;
	}
	
	public void SetItemType(string type)
	{
		itemType = type;
	}

	public void SetCurrency(string curr)
	{
		currency = curr;
	}

	/// <summary>
	/// Unknown names fall back to slot 0, which is also the atlas ResetWindow restores, so
	/// itemAtlas needs at least three entries.
	/// </summary>
	public void SetAtlas(string atlasName) {
		switch(atlasName) {
		case "Ability":
			itemSprite.atlas = itemAtlas[1];
			break;
		case "Customizables":
			itemSprite.atlas = itemAtlas[2];
			break;
		default:
			itemSprite.atlas = itemAtlas[0];
			break;
		}
	}

	private void HandleClick(string name) {
		switch(name) {
		case "Close":
			AnimateOut();
			ResetWindow();
			break;
		case "Purchase":
			CheckSale();
			break;
		}

	}

	public void UpdateWindow () {
		AnimateIn();

		// update the cost label
		costLabel.text = cost.ToString();

		// update the icon sprite
		itemSprite.spriteName = itemSpriteName;

		// set the currency sprite
		switch(currency) {
		case "Gold":
			currencySprite.spriteName = "coin";
			break;
		case "Dark Matter":
			currencySprite.spriteName = "darkOrb";
			break;
		}

		// The window shows the next level, not the current one. A single-digit target uses only
		// levelSprite1; otherwise each digit gets its own sprite, e.g. curLevel 11 gives "12", so
		// upgrade_1 and upgrade_2. Only the first two digits are used.
		if(curLevel + 1 < 10) {
			// update the level sprites
			levelSprite1.spriteName = "upgrade_" + (curLevel+1).ToString();
			// ResetWindow turns this second digit back on.
			levelSprite2.gameObject.SetActive(false);
		}
		else {
			levelSprite1.spriteName = "upgrade_" + (curLevel+1).ToString().Substring(0,1);
			levelSprite2.spriteName = "upgrade_" + (curLevel+1).ToString().Substring(1,1);
		}

		// switch to handle item type
		switch(itemType) {
		case "Weapons":
			infoLabel.text = "Increase Weapon Damage, Range & Accuracy";
			break;
		case "Characters":
			infoLabel.text = "Upgrade to increase health and unlock Special Power Upgrades";
			break;
		case "Abilities":
			infoLabel.text = infoString;
			break;
		default:
			infoLabel.text = string.Empty;
			break;
		}

	}

	private void CheckSale() {
		if(currency == "Gold") {
			if(ItemManager.Instance.GetGold() >= cost) {
				// The purchase itself is left to itemPanel through this message; this method only
				// checks the balance.
				itemPanel.SendMessage("PurchaseUpgrade", false);
				GameObject temp = GameObject.Find("UpgradeSound");
				if(temp != null)
					temp.GetComponent<AudioSource>().Play();
			}
			else {
				needMore = GameObject.Find("NeedMorePanel");
				// When no panel exists in the scene, SpawnNeedMore creates one and assigns
				// needMore before the messages below use it.
				if(needMore == null) {
					SpawnNeedMore();
				}
				needMore.SendMessage("SetPurchasePanel", gameObject);
				needMore.SendMessage("SetCurrency", "Gold");
				needMore.SendMessage("SetItemsCost", cost);
				needMore.SendMessage("UpdateWindow");
			}
		}
		else if(currency == "Dark Matter") {
			if(ItemManager.Instance.GetDarkMatter() >= cost) {
				itemPanel.SendMessage("PurchaseUpgrade", false);
				GameObject temp = GameObject.Find("UpgradeSound");
				if(temp != null)
					temp.GetComponent<AudioSource>().Play();
			}
			else {
				needMore = GameObject.Find("NeedMorePanel");
				if(needMore == null) {
					SpawnNeedMore();
				}
				needMore.SendMessage("SetPurchasePanel", gameObject);
				needMore.SendMessage("SetCurrency", "Dark Matter");
				needMore.SendMessage("SetItemsCost", cost);
				needMore.SendMessage("UpdateWindow");
			}
		}

		// This runs whether or not the purchase went through: the window jumps off-screen at once
		// instead of tweening as AnimateOut does.
		transform.localPosition = new Vector3(0, -800.0f, 12.0f);
		popupDarkener.SetActive(false);
		ResetWindow();

	}

	void SpawnNeedMore() {
		GameObject obj = Resources.Load ("HUD/NeedMorePanel") as GameObject;
		needMore = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
		needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		needMore.transform.localPosition = new Vector3(0, 0, -100);
		needMore.transform.localScale = Vector3.one;
		// DontRequireReceiver lets children without a CheckParent method ignore the broadcast.
		needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		// The name lets later GameObject.Find calls in CheckSale reuse this instance instead of
		// spawning another.
		needMore.name = "NeedMorePanel";
	}

	public void ResetWindow() {
		levelSprite1.gameObject.SetActive(true);
		levelSprite2.gameObject.SetActive(true);
		itemSprite.atlas = itemAtlas[0];
	}
	private void AnimateIn() {
		popupDarkener.SetActive(true);
		// Both tweens last 0.5 seconds; y 0 is the shown position and y -800 the hidden one.
		Holoville.HOTween.HOTween.To(transform, .5f, "localPosition", new Vector3(0,0,-25));
	}
	
	private void AnimateOut() {
		popupDarkener.SetActive(false);
		Holoville.HOTween.HOTween.To(transform, .5f, "localPosition", new Vector3(0,-800f,-25));
    }
}
