/*
 * Shows one item for sale in a popup and, when the player confirms, checks the matching currency
 * balance before handing the purchase on. The calling popup first fills the window through
 * SetItemName, SetSprite, SetCost, SetCurrency and SetAtlas. It then calls UpdateWindow, which
 * copies those stored values into the sprites and labels, so the setters have to run first.
 * Purchase clicks go through CheckSale: with enough funds it sends PurchaseUpgrade to itemPanel
 * and closes; otherwise it finds or spawns a NeedMorePanel and passes it this window, the currency
 * and the cost. An active tutorial step can block closing and grant Dark Matter.
 */
using UnityEngine;

/// <summary>
/// Generic item purchase window, gets sprite name (if any), name, cost, and currency from the popup
/// </summary>
public class PurchaseWindowManager : MonoBehaviour {

    //Panel gameobjects
    public GameObject itemPanel;

    /// <summary>
    /// UpdateWindow fills these from the stored fields; SetAtlas also moves and rescales nameLabel
    /// and shows or hides descriptionLabel.
    /// </summary>
    public UISprite itemSprite;
    public UISprite currencySprite;
    public UILabel costLabel;
    public UILabel nameLabel;
    public UILabel descriptionLabel;

    /// <summary>
    /// Dimming overlay behind the popup, turned off by ClosePopup.
    /// </summary>
    public GameObject popupDarkener;

    //Holds names of item sprites. Is set by popup that encounters this window.
    protected string itemSpriteName = string.Empty;

    /// <summary>
    /// SetAtlas indexes this array: 0 for the default case, 1 for Ability, 2 for Customizables, so
    /// those cases need at least three entries.
    /// </summary>
    public UIAtlas[] itemAtlas;
    /// <summary>
    /// Set by CheckSale to the NeedMorePanel it finds, or by SpawnNeedMore to the one it creates.
    /// </summary>
    GameObject needMore;


    //ivars
    string currency; //determines the type of currency to check against player's inventory
    protected string itemName;
    protected int cost;

    [SerializeField]
    private bool isMP = false;

    /// <summary>
    /// Use this to quickly set the name of an item to be displayed in the purchase window
    /// </summary>
    /// <param name="_itemName"></param>
    public void SetItemName(string _itemName) {
        itemName = _itemName;
    }

    public void SetSprite(string _spriteName) {
        itemSpriteName = _spriteName;
    }

    //gets cost from the popup
    public void SetCost(int amount) {
        cost = amount;
    }

    //gets type of currency from the popup
    public void SetCurrency(string curr) {
        currency = curr;
    }


    /// <summary>
    /// Any name other than Ability or Customizables falls back to atlas 0 with the same layout as
    /// Ability. Only Customizables shows the description and uses a smaller name label placed
    /// higher, at y -105 and scale 30 instead of -123 and 40.
    /// </summary>
    public void SetAtlas(string atlasName) {
        switch (atlasName) {
            case "Ability":
                nameLabel.transform.localPosition = new Vector3(52, -123f, 0f);
                nameLabel.transform.localScale = new Vector3(40, 40, 1f);
                descriptionLabel.gameObject.SetActive(false);
                itemSprite.atlas = itemAtlas[1];
                break;
            case "Customizables":
                nameLabel.transform.localPosition = new Vector3(52, -105f, 0f);
                nameLabel.transform.localScale = new Vector3(30, 30, 1f);
                descriptionLabel.gameObject.SetActive(true);
                itemSprite.atlas = itemAtlas[2];
                break;
            default:
                nameLabel.transform.localPosition = new Vector3(52, -123f, 0f);
                nameLabel.transform.localScale = new Vector3(40, 40, 1f);
                descriptionLabel.gameObject.SetActive(false);
                itemSprite.atlas = itemAtlas[0];
                break;
        }
    }


    /// <summary>
    /// Receives button names; any name other than Close or Purchase does nothing.
    /// </summary>
    void HandleClick(string name) {

        // Looked up on every click; with no Tutorial-tagged object, both cases behave normally.
        GameObject temp = GameObject.FindGameObjectWithTag("Tutorial");
        switch (name) {
            case "Close": //close without buying
                if (temp != null) {
                    TutorialManager tm = temp.GetComponent<TutorialManager>();
                    // While the tutorial is at the PromptShotGun step, Close returns early, so the
                    // player can't leave without buying.
                    if (tm.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun)
                        return;
                }
                ClosePopup();
                break;
            case "Purchase": //what happens when someone buys something

                if (temp != null) {
                    Debug.Log("Temp != null");
                    TutorialManager tm = temp.GetComponent<TutorialManager>();
                    // At PromptShotGun the tutorial grants 1000 Dark Matter and advances before
                    // CheckSale runs, so a Dark Matter check sees the raised balance.
                    if (tm.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun) {
                        ItemManager.Instance.AddDarkMatter(1000);
                        tm.NextPage();
                    }
                }

                CheckSale();


                break;
        }
    }

    void Start() {

    }

    void Update() {

    }

    /// <summary>
    /// Call after the setters. A currency other than the three listed leaves the currency sprite as
    /// it was last set.
    /// </summary>
    public void UpdateWindow() {
        itemSprite.spriteName = itemSpriteName;
        nameLabel.text = itemName;
        costLabel.text = cost.ToString();

        switch (currency) {
            case "Gold":
                currencySprite.spriteName = "coin";
                currencySprite.transform.localPosition = new Vector3(51f, 5f, currencySprite.transform.localPosition.z);
                currencySprite.MakePixelPerfect();
                break;
            case "Dark Matter":
                currencySprite.spriteName = "darkOrb";
                currencySprite.transform.localPosition = new Vector3(51f, 5f, currencySprite.transform.localPosition.z);
                currencySprite.MakePixelPerfect();
                break;
            case "Time Gems":
                currencySprite.spriteName = "timeGem";
                currencySprite.MakePixelPerfect();
                // The explicit scale is set after MakePixelPerfect and overrides its size; Gold
                // and Dark Matter keep the pixel-perfect size, which also undoes an earlier Time
                // Gems scale.
                currencySprite.transform.localScale = new Vector3(38f, 46f, 1f);
                currencySprite.transform.localPosition = new Vector3(51f, 8f, currencySprite.transform.localPosition.z);
                break;
        }

         
    }

    /// <summary>
    /// Equal counts as enough: a cost of 200 with 200 gold buys. No balance is changed here. Only
    /// Time Gems passes true to PurchaseUpgrade; the other two pass false. An unrecognised currency
    /// does nothing.
    /// </summary>
    void CheckSale() {
        Debug.Log ("Currency: " + currency);
        //Don't remove from inventory unless there are enough resources available
        switch (currency) {
            case "Gold":
                Debug.Log ("Cost Gold");
                if (ItemManager.Instance.GetGold() >= cost) {
                    itemPanel.SendMessage("PurchaseUpgrade", false);
                    ClosePopup();
                }else {
                    // An existing NeedMorePanel is reused by name before a new one is spawned.
                    needMore = GameObject.Find("NeedMorePanel");
                    if (needMore == null) {
                        SpawnNeedMore();       
                        // A newly spawned panel's first child gets the HUD camera for its anchor,
                        // so a HUDCamera-tagged object must exist.
                        needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                    }
                    // The data messages go before UpdateWindow so the panel redraws with this
                    // window, currency and cost.
                    needMore.SendMessage("SetPurchasePanel", gameObject);
                    needMore.SendMessage("SetCurrency", "Gold");
                    needMore.SendMessage("SetItemsCost", cost);
                    needMore.SendMessage("UpdateWindow");
                }

                break;
            case "Dark Matter":
                if (ItemManager.Instance.GetDarkMatter() >= cost) {
                    itemPanel.SendMessage("PurchaseUpgrade", false);
                    ClosePopup();
                }else {

                        needMore = GameObject.Find("NeedMorePanel");
                        if (needMore == null) {
                            SpawnNeedMore();
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                        }
                        needMore.SendMessage("SetPurchasePanel", gameObject);
                        needMore.SendMessage("SetCurrency", "Dark Matter");
                        needMore.SendMessage("SetItemsCost", cost);
                        needMore.SendMessage("UpdateWindow");
                }
                break;
            case "Time Gems":
                if (ItemManager.Instance.GetTimeGems() >= cost) {
                    itemPanel.SendMessage("PurchaseUpgrade", true);
                    ClosePopup();
                }else {
                        needMore = GameObject.Find("NeedMorePanel");
                        if (needMore == null) {
                            SpawnNeedMore();
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                        }
                        needMore.SendMessage("SetPurchasePanel", gameObject);
                        needMore.SendMessage("SetCurrency", "Time Gems");
                        needMore.SendMessage("SetItemsCost", cost);
                        needMore.SendMessage("UpdateWindow");
                }
                break;
        }
    }

    /// <summary>
    /// Loads the prefab from Resources and parents it under the HUD camera at z -100 with unit
    /// scale. CheckParent goes to any child that handles it, and the fixed name lets later
    /// GameObject.Find calls in CheckSale locate the panel.
    /// </summary>
    void SpawnNeedMore() {

        GameObject prefab = Resources.Load("HUD/NeedMorePanel") as GameObject;
        needMore = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        needMore.transform.localPosition = new Vector3(0f, 0f, -100f);
        needMore.transform.localScale = Vector3.one;
        needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        needMore.name = "NeedMorePanel";
    }

    void ClosePopup() {
        // Parks the window off-screen at y -800 instead of deactivating it.
        transform.localPosition = new Vector3(0f, -800f, 12f);
        popupDarkener.SetActive(false);

        //Resets the window to its original state
        ResetWindow();
    }

    /// <summary>
    /// The body is empty, so closing keeps the stored name, cost and currency until the setters
    /// overwrite them.
    /// </summary>
    public void ResetWindow() {

    }
}
