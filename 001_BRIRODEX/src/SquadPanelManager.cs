/*
 * Base manager for a squad or store panel. It keeps a cache of item prefabs loaded from Resources
 * by type and name, and opens the purchase or upgrade window for a tapped item. EquipItem and
 * ShiftOrder are empty virtual hooks for derived panels. OpenConfirmWindow picks the window from
 * ownership and the currency from item type, fills the window, tweens it into place and records
 * the item's index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class SquadPanelManager : MonoBehaviour
{

    public GameObject nextBtn;
    public GameObject backBtn;

    public SquadItemManager[] storeItems;

    protected int itemIterator;
    /// <summary>
    /// Index of the item the last confirm window was opened for.
    /// </summary>
    protected int purchasingIndex;
    public bool updateItems = true;

    public int[] equippedIndex = new int[4] { -1, -1, -1, -1 };

    protected MissionController missionCon;

    public GameObject popupDarkener;

    /// <summary>
    /// Instantiated prefabs, matched by object name in GetItem.
    /// </summary>
    public List<GameObject> loadedItems = new List<GameObject>();

    void OnDestroy()
    {
        // Clear drops only the references; the instantiated objects are not destroyed here.
        loadedItems.Clear();
        loadedItems.TrimExcess();
    }

    protected virtual void ShiftOrder()
    {
    }

    protected void Awake()
    {
        // Requires GameManager.Instance and its m_MissionController to exist when this awakes.
        missionCon = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
    }

    void Start()
    {

    }

    public virtual void EquipItem( int index, Transform characterSlot )
    {
    }

    protected GameObject LoadItem( string itemName, string itemType )
    {
        Debug.Log( itemType + " | " + itemName );

        // The path is "type/name", e.g. "Weapons/Shotgun". The object is renamed because
        // Instantiate appends "(Clone)", and GetItem matches on the plain name.
        GameObject item = Instantiate( Resources.Load( itemType + "/" + itemName ) ) as GameObject;
        item.name = itemName;

        loadedItems.Add( item );

        return item;
    }

    /// <summary>
    /// Linear search of the cache. On a miss the prefab is loaded and added, so repeated requests
    /// for one name reuse the first instance.
    /// </summary>
    protected GameObject GetItem( string prefabName, string itemType )
    {
        foreach( GameObject item in loadedItems )
        {
            if( prefabName == item.name )
            {
                return item;
            }
        }

        GameObject gameObj = LoadItem( prefabName, itemType );

        return gameObj;
    }

    public GameObject GetItemPrefab( string prefabName, string itemType )
    {
        return GetItem( prefabName, itemType );
    }

    public void OpenConfirmWindow( StoreItem item, int index )
    {
        string windowName = "UpgradeRedux";

        if( !item.isOwned )
        {
            windowName = "PurchaseWindow";
        }

        // GameObject.Find returns only active objects, so the named window must already be active.
        Transform purchaseMenu = GameObject.Find( windowName ).transform;

        GameObject tempO = GameObject.FindGameObjectWithTag( "Tutorial" );

        // During the BuyShotGun step, any item other than "Shotgun" is ignored, and choosing
        // "Shotgun" advances the tutorial page.
        if( tempO != null && tempO.GetComponent<TutorialManager>().GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun )
        {
            if( item.itemName != "Shotgun" )
            {
                Debug.Log( "Index is: " + index );
                return;
            }
            else
            {
                tempO.GetComponent<TutorialManager>().NextPage();
            }
        }

        // Characters cost Gold and customizables cost Time Gems. Weapons cost Dark Matter, except
        // the two named weapons, which cost Time Gems while unowned.
        string currency = string.Empty;

        if( item.itemType == "Characters" )
        {
            currency = "Gold";
        }
        else if( item.itemType == "Weapons" )
        {
            currency = "Dark Matter";

            if( item.itemName == "Silent But Deadly" && !item.isOwned )
            {
                currency = "Time Gems";
            }

            if( item.itemName == "Dragon Fire" && !item.isOwned )
            {
                currency = "Time Gems";
            }
        }
        else if( item.itemType == "Customizables" )
        {
            currency = "Time Gems";
        }

        if( item.isOwned )
        {
            // Owned characters and weapons use the redux upgrade window. Other owned items are
            // filled field by field through UpgradeWindowManager with Gold as the currency.
            if(item.itemType == "Characters" || item.itemType == "Weapons" )
            {
                UpgradeReduxWindowManager upgradeWind = purchaseMenu.GetComponent<UpgradeReduxWindowManager>();

                upgradeWind.itemPanel = gameObject;
                upgradeWind.UpdateWindow( item );
            }
            else
            {
                UpgradeWindowManager upgradeWind = purchaseMenu.GetComponent<UpgradeWindowManager>();

                upgradeWind.SetAtlas( "Customizables" );
                upgradeWind.SetItemType( "Customizable" );

                upgradeWind.itemPanel = gameObject;
                upgradeWind.SetSprite( item.spriteName );
                upgradeWind.SetInfoString( string.Empty );
                upgradeWind.SetItemName( item.itemName );
                upgradeWind.SetCost( item.price );
                upgradeWind.SetLevel( item.curLevel );
                upgradeWind.SetCurrency( "Gold" );
                upgradeWind.UpdateWindow();

                popupDarkener.SetActive( true );
            }
        }
        else
        {
            PurchaseWindowManager testPurchase = purchaseMenu.GetComponent<PurchaseWindowManager>();

            testPurchase.itemPanel = gameObject;
            testPurchase.SetSprite( item.spriteName );
            testPurchase.SetItemName( item.itemName );
            testPurchase.SetCost( item.price );
            testPurchase.SetCurrency( currency );
            testPurchase.SetAtlas( item.itemType );
            testPurchase.UpdateWindow();
        }

        purchaseMenu.gameObject.SetActive( true );
        popupDarkener.SetActive( true );

        // Tweens the window to local position (0, 0, -12) over 0.5 seconds.
        HOTween.To( purchaseMenu.transform, 0.5f, "localPosition", new Vector3( 0, 0, -12 ) );

        purchasingIndex = index;
    }
}
