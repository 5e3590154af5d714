/*
 * Drives the upgrade popup for one weapon or character. UpdateWindow slides the window in and
 * fills the level digits, cost, currency and stat bars from the item's stored values, keeping only
 * the cost and currency for later. A Purchase click then runs CheckSale. If the balance covers the
 * cost, CheckSale sends PurchaseUpgrade to the item panel; otherwise it sets up the NeedMorePanel.
 * In both cases it drops the window off-screen. ResetWindow undoes what UpdateWindow switched on,
 * so it runs after every close or sale before the next item is shown.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UpgradeReduxWindowManager : MonoBehaviour {

    public GameObject itemPanel;

    public GameObject characterBars;
    public GameObject weaponBars;

    public UISprite levelSprite1;
    public UISprite levelSprite2;

    public UISprite itemSprite;

    public UILabel infoLabel;

    public UILabel costLabel;
    public UISprite currencySprite;

    /// <summary>
    /// Reused NeedMorePanel instance; it is looked up by name on each failed sale and only spawned
    /// when none exists.
    /// </summary>
    private GameObject needMore;

    public GameObject popupDarkener;

    /// <summary>
    /// Set by UpdateWindow from the item type ("Gold" or "Dark Matter") and read by CheckSale to
    /// pick which balance to compare; an item of any other type leaves the previous value in place.
    /// </summary>
    private string currency;
    /// <summary>
    /// Copied from the item's price so CheckSale still has it after UpdateWindow clears the item.
    /// </summary>
    private int cost;

    public UISlicedSprite healthCurrent;
    public UISlicedSprite healthNext;

    public UISlicedSprite abilityCurrent;
    public UISlicedSprite abilityNext;
    public UISprite abilityIcon;

    public UISlicedSprite damageCurrent;
    public UISlicedSprite damageNext;
    public UISlicedSprite rangeCurrent;

    public UISlicedSprite rangeNext;
    public UISlicedSprite accuracyCurrent;
    public UISlicedSprite accuracyNext;
    public UISlicedSprite intensityCurrent;
    public UISlicedSprite intensityNext;

    private WeaponPanelManager weaponsPanel;
    private CharacterPanelManager charPanel;

    /// <summary>
    /// Only holds the item while UpdateWindow runs; it is set back to null at the end of that
    /// method.
    /// </summary>
    private StoreItem item;

    /// <summary>
    /// Serialized flag; in a Dark Matter shortfall it decides whether a freshly spawned
    /// NeedMorePanel gets its anchor camera set.
    /// </summary>
    [SerializeField] private bool isMP = false;
    
	// Use this for initialization
    void Start()
    {
        // The weapons panel may be absent, in which case UpdateWindow falls back to the
        // MPEquipPanel; the characters panel is looked up without such a check.
        GameObject weaponsObject = GameObject.Find("WeaponsPanel");
        weaponsPanel = weaponsObject != null ? weaponsObject.GetComponent<WeaponPanelManager>() : null;
        charPanel = GameObject.Find("CharactersPanel").GetComponent<CharacterPanelManager>();

       
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// "Close" tweens the window away and resets it at once, while "Purchase" runs the balance
    /// check; any other name is ignored.
    /// </summary>
    private void HandleClick(string name)
    {
        switch (name)
        {
            case "Close":
                AnimateOut();
                ResetWindow();
                break;

            case "Purchase":
                Debug.Log("Clicked Purchase");

                CheckSale();
                break;
        }
    }

    public void UpdateWindow(StoreItem newItem)
    {
        item = newItem;

        const float barLength = 286f;
        int height = 26;

        AnimateIn();

        cost = item.price;
        costLabel.text = item.price.ToString();
        itemSprite.spriteName = item.spriteName;

        // Level digits are separate sprites: for a target level below 10 one sprite shows it and
        // the second is hidden, e.g. curLevel 4 gives "upgrade_5".
        if (item.curLevel + 1 < 10)
        {
            levelSprite1.spriteName = "upgrade_" + (item.curLevel + 1).ToString();
            levelSprite2.gameObject.SetActive(false);
        }
        else
        {
            // Two-digit levels use the first and second characters, e.g. curLevel 11 gives target
            // 12, shown as "upgrade_1" and "upgrade_2".
            levelSprite1.spriteName = "upgrade_" + (item.curLevel + 1).ToString().Substring(0, 1);
            levelSprite2.spriteName = "upgrade_" + (item.curLevel + 1).ToString().Substring(1, 1);
        }

        switch (item.itemType)
        {
            case "Weapons":
                currencySprite.spriteName = "darkOrb";
                currency = "Dark Matter";

                weaponBars.SetActive(true);

                WeaponItem weaponItem;

                // Uses the weapons panel when Start found one, otherwise the MPEquipPanel's weapon
                // list.
                if (weaponsPanel != null)
                {
                    weaponItem = weaponsPanel.weapons[weaponsPanel.GetIndexByName(this.item.itemName)];
                }
                else
                {
                    MPTGEquipManager mp = GameObject.Find("MPEquipPanel").GetComponent<MPTGEquipManager>();

                    weaponItem = mp.weapons[mp.GetIndexByName(this.item.itemName)];
                }
                
                // storeValues[curLevel - 1] is the current level's row and storeValues[curLevel]
                // the next one's; columns 0, 1 and 2 feed damage, range and accuracy on a 0–100
                // scale, so a value of 50 gives a bar 2.86 × 50 = 143 units wide.
                damageCurrent.transform.localScale = new Vector3(((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel - 1][0]), height, 0.0f);
                damageNext.transform.localScale = new Vector3(((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel][0]), height, 0.0f);

                rangeCurrent.transform.localScale = new Vector3((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel - 1][1], height, 0.0f);
                rangeNext.transform.localScale = new Vector3((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel][1], height, 0.0f);
                accuracyCurrent.transform.localScale = new Vector3((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel - 1][2], height, 0.0f);
                accuracyNext.transform.localScale = new Vector3((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel][2], height, 0.0f);

                Debug.Log("Accuracy: " + ((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel - 1][2]) + " | " + ((barLength / 100) * weaponItem.storeValues[weaponItem.curLevel][2]));

                // Intensity is drawn as a fraction of 11 levels rather than from storeValues: at
                // level 4 the bars are 26 × 4 = 104 and 130 wide; from level 11 up the current bar
                // is full and the next bar collapses to zero.
                if (weaponItem.curLevel >= 11)
                {
                    intensityCurrent.transform.localScale = new Vector3(barLength, height, 0.0f);
                    intensityNext.transform.localScale = Vector3.zero;
                }
                else
                {
                    intensityCurrent.transform.localScale = new Vector3((barLength / 11) * weaponItem.curLevel, height, 0.0f);
                    intensityNext.transform.localScale = new Vector3((barLength / 11) * (weaponItem.curLevel + 1), height, 0.0f);
                }

                infoLabel.text = weaponItem.weaponInfo;
                
			break;
            case "Characters":
                currencySprite.spriteName = "coin";
                currency = "Gold";
                // Character bars are drawn taller than weapon bars.
                height = 35;

                characterBars.SetActive(true);

                CharacterItem item1 = charPanel.characters[charPanel.GetIndexByName(item.itemName)];
                // Resolves the character's ability name to an ID and then to its item, whose
                // sprite name plus "_store" gives the icon.
                AbilityItem item2 = ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName(item1.abilityName));
                abilityIcon.spriteName = item2.spriteName + "_store";

                healthCurrent.transform.localScale = new Vector3((barLength / 100) * item1.storeValues[item1.curLevel - 1], height, 0.0f);
                healthNext.transform.localScale = new Vector3((barLength / 100) * item1.storeValues[item1.curLevel], height, 0.0f);

                infoLabel.text = item1.characterInfo;

                // Works like the weapon intensity bar but on a 12-level scale, about 23.8 units
                // per level, full and with no next bar from level 12.
                if (item1.curLevel >= 12)
                {
                    abilityCurrent.transform.localScale = new Vector3(barLength, height, 0.0f);
                    abilityNext.transform.localScale = Vector3.zero;

                }
                else
                {
                    abilityCurrent.transform.localScale = new Vector3((barLength / 12) * item1.curLevel, height, 0.0f);
                    abilityNext.transform.localScale = new Vector3((barLength / 12) * (item1.curLevel + 1), height, 0.0f);
                }
                

			break;
            default:
			
			break;
        }

        // Only cost and currency survive past this call for CheckSale.
        item = null;
    }

    /// <summary>
    /// Uses the cost and currency left by UpdateWindow and spends nothing itself: the item panel's
    /// PurchaseUpgrade receives false and does the spending. Whatever the outcome, the window is
    /// snapped off-screen without a tween, the darkener is hidden and the window reset.
    /// </summary>
    private void CheckSale()
    {
        switch (currency)
        {
            case "Gold":
                if (ItemManager.Instance.GetGold() >= cost)
                {
                    itemPanel.SendMessage("PurchaseUpgrade", false);

                    GameObject sound = GameObject.Find("UpgradeSound");

                    if (sound != null)
                    {
                        sound.GetComponent<AudioSource>().Play();
                    }
                }
                else
                {
                    // Reuses an existing NeedMorePanel; a newly spawned one gets the HUD camera
                    // assigned to its first child's anchor before it is configured.
                    needMore = GameObject.Find("NeedMorePanel");

                    if (needMore == null)
                    {
                        SpawnNeedMore();
                        needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                    }

                    // The panel is told which window made the request, the currency and the cost,
                    // and is then asked to refresh.
                    needMore.SendMessage("SetPurchasePanel", this.gameObject);
                    needMore.SendMessage("SetCurrency", currency);
                    needMore.SendMessage("SetItemsCost", cost);
                    needMore.SendMessage("UpdateWindow");
                }

                break;

            case "Dark Matter":
                if (ItemManager.Instance.GetDarkMatter() >= cost)
                {
                    itemPanel.SendMessage("PurchaseUpgrade", false);

                    GameObject sound = GameObject.Find("UpgradeSound");

                    if (sound != null)
                    {
                        sound.GetComponent<AudioSource>().Play();
                    }
                }
                else
                {
                    needMore = GameObject.Find("NeedMorePanel");

                    if (needMore == null)
                    {
                        SpawnNeedMore();

                        // Unlike the Gold branch, a newly spawned panel only gets its anchor
                        // camera here when isMP is set.
                        if (isMP)
                        {
                            needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
                        }
                    }

                    needMore.SendMessage("SetPurchasePanel", this.gameObject);
                    needMore.SendMessage("SetCurrency", currency);
                    needMore.SendMessage("SetItemsCost", cost);
                    needMore.SendMessage("UpdateWindow");
                }

                break;
        }

        // Snaps straight to the hidden height that AnimateOut tweens to, but with z of 12 instead
        // of -25.
        transform.localPosition = new Vector3(0.0f, -800, 12f);
        popupDarkener.SetActive(false);
        ResetWindow();
    }

    /// <summary>
    /// Loads the prefab from Resources, parents it under the HUD camera and resets local position
    /// and scale after reparenting. Renaming it replaces the "(Clone)" suffix that Instantiate
    /// adds, so later GameObject.Find calls reuse this instance.
    /// </summary>
    void SpawnNeedMore()
    {
        GameObject needMorePanel = Resources.Load("HUD/NeedMorePanel") as GameObject;
        needMore = Instantiate(needMorePanel, Vector3.zero, Quaternion.identity) as GameObject;
        needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        needMore.transform.localPosition = new Vector3(0.0f, 0.0f, -100f);
        needMore.transform.localScale = Vector3.one;
        needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        needMore.name = "NeedMorePanel";
    }

    /// <summary>
    /// Re-enables the second level sprite hidden for single-digit levels and hides both bar groups,
    /// so the next UpdateWindow shows only the group for its item type.
    /// </summary>
    public void ResetWindow()
    {
        levelSprite1.gameObject.SetActive(true);
        levelSprite2.gameObject.SetActive(true);
        characterBars.SetActive(false);
        weaponBars.SetActive(false);
        popupDarkener.SetActive(false);
    }

    /// <summary>
    /// Shows the darkener immediately and tweens over 0.5 s to the on-screen position.
    /// </summary>
    void AnimateIn()
    {
        popupDarkener.SetActive(true);
        Holoville.HOTween.HOTween.To(transform, 0.5f, "localPosition", new Vector3(0.0f, 0.0f, -25f));   
    }

    /// <summary>
    /// Mirror of AnimateIn, tweening down to y = -800.
    /// </summary>
    void AnimateOut()
    {
        popupDarkener.SetActive(false);
        Holoville.HOTween.HOTween.To(transform, 0.5f, "localPosition", new Vector3(0.0f, -800f, -25f));
    }
}
