/*
 * Drives one entry in the squad or store item list. It shows the item's sprite, name, price and
 * level, and its state: locked, purchasable, owned or equipped. An owned, unequipped entry can be
 * dragged onto a slot to equip it, and a tap opens a purchase or upgrade window. One of the
 * UpdateItem overloads fills the entry: ResetItemGraphics clears sprite suffixes and flags first,
 * then the Make* methods set the flags that SetLevel and OnPress read. OnPress starts and ends a
 * drag, Update lights the hovered slot while dragging, and UpdateObjects equips on release. A
 * scene object tagged "Tutorial" can block presses and clicks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SquadItemManager : MonoBehaviour {

    /// <summary>
    /// charDrag is moved under this transform while a drag is in progress, and back to m_parent
    /// when it ends.
    /// </summary>
    public Transform botAnchor;
    /// <summary>
    /// The floating sprite shown during a drag. Its position at release is compared with dragLoc to
    /// tell a tap from a drag.
    /// </summary>
    public Transform charDrag;
    public UISprite charSprite;
    /// <summary>
    /// Holds whichever panel manager component applies. The code looks up CharacterPanelManager,
    /// WeaponPanelManager, MPTGEquipManager, CustomizePanelManager or SquadPanelManager on it,
    /// depending on the item type.
    /// </summary>
    public GameObject squadPanelMan;

    /// <summary>
    /// Set by DisablePurchase and MakePurchasable. OnPress only lets an item be dragged while it is
    /// owned and not equipped.
    /// </summary>
    public bool isOwned;
    /// <summary>
    /// Position of this item in its panel's list. It is passed unchanged to CheckLock, EquipItem
    /// and OpenConfirmWindow.
    /// </summary>
    public int index;
    public bool isEquipped;

    public UILabel levelLabel;
    public UILabel nameLabel;
    public UILabel itemStatusLabel;
    public Transform equipGO;
    public Transform buyGO;
    public Transform ownedGO;
    public Transform lockedGO;
    public UILabel buySoft;
    public GameObject removeBtn;

    /// <summary>
    /// UpdateObjects compares this field against "Characters", "Weapons" or "Customizables". Update
    /// reads thisItem.itemType instead.
    /// </summary>
    public string itemType = string.Empty;

    /// <summary>
    /// The parent captured in Start. charDrag is reparented to it when a drag ends.
    /// </summary>
    private Transform m_parent;
    /// <summary>
    /// True after ResetItemGraphics and MakeLocked, false after MakeUnlocked. While true it blocks
    /// the tap-to-confirm path and makes SetLevel use white.
    /// </summary>
    private bool isLocked;
    private bool isDragging;
    private int cost;
    private GameObject dragLabel;
    /// <summary>
    /// Where charDrag was at the last press or release event. A release within 0.25 units of this
    /// item counts as a tap.
    /// </summary>
    private Vector3 dragLoc = Vector3.zero;

    private StoreItem thisItem;
    private MissionController missionCon;

    /// <summary>
    /// Set only when the current level equals the max level. It hides the price button and blocks
    /// the tap-to-confirm path.
    /// </summary>
    private bool isMaxLevel;

    /// <summary>
    /// The light under the slot being hovered during a drag. It is switched to zero intensity on
    /// leaving the slot or on release.
    /// </summary>
    private Light activeLight;
    private UISprite currencySprite;
    /// <summary>
    /// Used for the status label outline and the level label of an equipped item.
    /// </summary>
    public Color equippedColor = new Color( 1.0f, 0.5f, 0.01f, 1.0f );

    UIDragPanelContents dragPanelContent;
    /// <summary>
    /// Set by OnPress on a press when dragPanelContent exists. Update then toggles panel scrolling
    /// depending on how far charDrag sits below this item.
    /// </summary>
    bool checkPanelDrag;

	void Start () {

        m_parent = transform.parent;

        equipGO.gameObject.SetActive( false );
        buyGO.gameObject.SetActive( false );
        // Awake runs before Start, so dragLabel has already been looked up by the time it is
        // hidden here.
        dragLabel.SetActive( false );

        // missionCon stays null when no object named "MissionController" is in the scene.
        if( GameObject.Find( "MissionController" ) != null )
        {
            missionCon = GameObject.Find( "MissionController" ).GetComponent<MissionController>();
        }

        // Can be null. OnPress only turns on checkPanelDrag when this component exists.
        dragPanelContent = this.transform.GetComponent<UIDragPanelContents>();
    }

    void Awake()
    {
        // Every list item looks up the same named "DragLabel" object and shows or hides it around
        // a drag.
        dragLabel = GameObject.Find( "DragLabel" );
        // buySoft's parent is the price button. Its collider and its "Background" sprite are
        // changed by ResetItemGraphics and MakeLocked.
        currencySprite = this.buySoft.transform.parent.Find( "Sprite (coin)" ).GetComponent<UISprite>();
    }

    /// <summary>
    /// Runs on release of a drag. UICamera.lastHit is the collider under the pointer, and the part
    /// of its name before the first '_' decides the slot kind, so "CharacterSlot_2" matches
    /// "CharacterSlot".
    /// </summary>
    protected virtual void UpdateObjects()
    {
        Collider col = UICamera.lastHit.collider;

        if( col != null )
        {
            switch( itemType )
            {
                case "Characters":

                    if( col.transform.name.Split( '_' )[0] == "CharacterSlot" )
                    {
                        squadPanelMan.GetComponent<CharacterPanelManager>().EquipItem( index, col.transform );
                    }

                break;

                case "Weapons":

                    // A weapon dropped on a character slot is equipped through WeaponPanelManager
                    // when the panel has one, otherwise through MPTGEquipManager.
                    if( col.transform.name.Split( '_' )[0] == "CharacterSlot" )
                    {
                        if( squadPanelMan.GetComponent<WeaponPanelManager>() != null )
                        {
                            squadPanelMan.GetComponent<WeaponPanelManager>().EquipItem( index, col.transform );
                        }
                        else
                        {
                            squadPanelMan.GetComponent<MPTGEquipManager>().EquipWeapon( index, col.transform );
                        }
                    }
                    else if( itemType == "Weapons" )
                    {
                        if( col.transform.name.Split( '_' )[0] == "CharacterSlot" || col.transform.name.Split( '_' )[0] == "NinjaSlot" )
                        {
                            if( squadPanelMan.GetComponent<WeaponPanelManager>() != null )
                            {
                                squadPanelMan.GetComponent<WeaponPanelManager>().EquipItem( index, col.transform );
                            }
                            else
                            {
                                squadPanelMan.GetComponent<MPTGEquipManager>().EquipWeapon( index, col.transform );
                            }
                        }
                    }

                break;

                case "Customizables":

                // Customizables are equipped only from a "NinjaSlot" drop.
                if( col.transform.name.Split( '_' )[0] == "NinjaSlot" )
                {
                    squadPanelMan.GetComponent<CustomizePanelManager>().EquipItem( index, col.transform );
                }

                break;
            }
        }
    }

    void Update()
    {
        if( isDragging )
        {
            // Only colliders whose name contains "Slot" count as drop targets for the highlight.
            if( UICamera.lastHit.collider != null && UICamera.lastHit.collider.name.Contains( "Slot" ) )
            {
                // Characters light any slot except NinjaSlot_0, customizables light only
                // NinjaSlot_0, and weapons light any slot.
                if( ( thisItem.itemType == "Characters" && UICamera.lastHit.collider.name != "NinjaSlot_0" ) || ( thisItem.itemType == "Customizables" && UICamera.lastHit.collider.name == "NinjaSlot_0" ) || thisItem.itemType == "Weapons" )
                {
                    // GetComponentInChildren also searches the slot object itself.
                    activeLight = UICamera.lastHit.collider.gameObject.GetComponentInChildren<Light>();

                    if( UICamera.lastHit.collider.name == "NinjaSlot_0" )
                    {
                        activeLight.intensity = 4.0f;
                    }
                    else
                    {
                        activeLight.intensity = 1.0f;
                    }
                }
            }
            else
            {
                // Leaving every slot turns off the previously lit light and forgets it.
                if( activeLight != null )
                {
                    activeLight.intensity = 0.0f;
                }

                activeLight = null;
            }
        }

        if( checkPanelDrag )
        {
            // When this item sits more than 0.2 units above charDrag, scrolling of the containing
            // panel is turned off. It is turned back on once the gap is 0.2 or less.
            if( this.transform.position.y - charDrag.position.y > 0.2f )
            {
                dragPanelContent.enabled = false;
            }
            else
            {
                dragPanelContent.enabled = true;
            }
        }
    }

    /// <summary>
    /// Receives true on press and false on release. Both calls run the drag block, and the release
    /// call undoes what the press set up.
    /// </summary>
    protected void OnPress( bool isPressed )
    {
        GameObject tutorial = GameObject.FindGameObjectWithTag( "Tutorial" );

        // While a tutorial manager exists, presses are ignored until its level is finished or it
        // is in the shotgun-buying stage.
        if( tutorial != null )
        {
            TutorialManager tutor = tutorial.GetComponent<TutorialManager>();

            if( tutor != null )
            {
                if( !tutor.FinishedLevel() && !tutor.BuyingShotGun() )
                {
                    return;
                }
            }
        }

        // On release this captures where charDrag was left. For an owned, unequipped item charDrag
        // is then snapped back onto this item, so the tap test below measures release distance
        // from the item. For other items charDrag is not moved here, so the distance is zero and
        // every release can count as a tap.
        dragLoc = charDrag.position;

        if( isOwned && !isEquipped )
        {
            dragLabel.SetActive( true );
            isDragging = true;
            charSprite.gameObject.SetActive( false );
            // Reparenting under botAnchor and broadcasting CheckParent lets components below
            // botAnchor react to the change of parent.
            charDrag.transform.parent = botAnchor;
            botAnchor.BroadcastMessage( "CheckParent", SendMessageOptions.DontRequireReceiver );
            charDrag.gameObject.SetActive( true );
            charDrag.GetComponent<UISprite>().spriteName = charSprite.spriteName;
            charDrag.position = transform.position;

            // Ending the drag: UpdateObjects reads UICamera.lastHit, not charDrag, so snapping
            // charDrag back first does not change the drop target.
            if( !isPressed )
            {
                isDragging = false;

                if( activeLight != null )
                {
                    activeLight.intensity = 0.0f;
                }

                UpdateObjects();

                charSprite.gameObject.SetActive( true );
                charDrag.gameObject.SetActive( false );
                charDrag.transform.parent = m_parent;
                botAnchor.BroadcastMessage( "CheckParent", SendMessageOptions.DontRequireReceiver );
                dragLabel.SetActive( false );
            }

        }

		// Tap test. Example: an item released 0.1 units from where it started opens the confirm
		// window, while 0.4 units does not. Locked and max-level items never open it from here.
		if( !isLocked && !isPressed && Vector3.Distance( charDrag.position, dragLoc ) < 0.25f && !isMaxLevel )
		{
            if( tutorial != null )
            {
                TutorialManager tutor = tutorial.GetComponent<TutorialManager>();

                if( tutor != null )
                {
                    // During the shotgun stage only the item named "Shotgun" may open a window,
                    // and not while the step is EquipShotGun or PromptShotGun.
                    if( tutor.BuyingShotGun() && thisItem.itemName != "Shotgun" )
                    {
                        return;
                    }

                    if( tutor.BuyingShotGun() )
                    {
                        if( tutor.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun ||
                            tutor.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun )
                        {
                            return;
                        }
                    }
                }
            }

			// A panel with SquadPanelManager handles the window; otherwise the call goes to
			// MPTGEquipManager.
			if( squadPanelMan.GetComponent<SquadPanelManager>() != null )
			{
				squadPanelMan.GetComponent<SquadPanelManager>().OpenConfirmWindow( thisItem, index );
            }
            else
            {
                squadPanelMan.GetComponent<MPTGEquipManager>().OpenConfirmWindow( thisItem, index );
            }

			// Cleared so the next press starts from a fresh position.
			dragLoc = Vector3.zero;
		}

        if( isPressed )
        {
            if( dragPanelContent != null )
            {
                checkPanelDrag = true;
            }
            else
            {
                checkPanelDrag = false;

                if( dragPanelContent != null )
                {
                    dragPanelContent.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Handles the "Buy_hard", "Buy_soft" and "Remove" button names. thisItem must have been set by
    /// an UpdateItem overload before the tutorial checks read it.
    /// </summary>
    void HandleClick( string name )
    {        
        GameObject tutorial = GameObject.FindGameObjectWithTag( "Tutorial" );

        if( tutorial != null )
        {
            TutorialManager tutor = tutorial.GetComponent<TutorialManager>();

            if( tutor != null )
            {
                // Before the tutorial level is finished only the "Shotgun" item responds. The
                // checks below also block it during the EquipShotGun and PromptShotGun steps.
                if( !tutor.FinishedLevel() && thisItem.itemName != "Shotgun" )
                {
                    return;
                }

                if( tutor.BuyingShotGun() && thisItem.itemName != "Shotgun" )
                {
                    return;
                }

                if( tutor.BuyingShotGun() )
                {
                    if( tutor.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun ||
                        tutor.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun )
                    {
                        return;
                    }
                }
            }
        }

        switch( name )
        {
            // Both buy buttons open the same window. The currency shown is chosen inside
            // OpenConfirmWindow from the item itself.
            case "Buy_hard":
                
                if( squadPanelMan.GetComponent<SquadPanelManager>() != null )
                {
                    squadPanelMan.GetComponent<SquadPanelManager>().OpenConfirmWindow( thisItem, index );
                }
                else
                {
                    squadPanelMan.GetComponent<MPTGEquipManager>().OpenConfirmWindow( thisItem, index );
                }
            break;

            case "Buy_soft":

                if( squadPanelMan.GetComponent<SquadPanelManager>() != null )
                {
                    squadPanelMan.GetComponent<SquadPanelManager>().OpenConfirmWindow( thisItem, index );
                }
                else
                {
                    squadPanelMan.GetComponent<MPTGEquipManager>().OpenConfirmWindow( thisItem, index );
                }
            break;

            case "Remove":
                // Needs an active object named NinjaSlot_0 and a CustomizePanelManager on
                // squadPanelMan.
                GameObject npcSlot = GameObject.Find( "NinjaSlot_0" );

                squadPanelMan.GetComponent<CustomizePanelManager>().RemoveHelmet( npcSlot.transform );
            break;
        }
    }

    /// <summary>
    /// State order: a panel lock check comes first, then ownership, then equipped, then max level.
    /// A locked or unowned item returns early after setting its level. Example: unlocked, owned,
    /// not equipped, level 3 of 5 gives "UPGRADE" in green, the owned marker, and "L3" in green.
    /// </summary>
    public void UpdateItem( CharacterItem character, int charIndex )
    {
        thisItem = character;
        charSprite.spriteName = character.spriteName;
        index = charIndex;
        // SetPrice runs before ResetItemGraphics. The reset cuts the currency sprite name at '_',
        // which leaves a suffix-free name such as "darkOrb" unchanged.
        SetPrice( character );

        // The reset also cuts charSprite's name at the first '_', so the sprite name set above is
        // kept only up to any underscore.
        ResetItemGraphics();

        // Only the first word of the name is shown: "Silent But Deadly" shows as "Silent".
        SetName( character.itemName.Split( ' ' )[0] );

        if( squadPanelMan.GetComponent<CharacterPanelManager>().CheckLock( index ) )
        {
            // A lock check that returns true unlocks the entry even when the item is not owned. It
            // then continues to the ownership check, which makes it purchasable.
            MakeUnlocked();
        }
        else if( !character.isOwned )
        {
            MakeLocked();
            // The level is set after MakeLocked so SetLevel sees isLocked and uses white.
            SetLevel( character.curLevel );
            return;
        }

        if( character.isOwned )
        {
            DisablePurchase();
        }
        else
        {
            MakePurchasable();
            SetLevel( character.curLevel );
            return;
        }

        if( character.isEquipped )
        {
            MakeEquipped();
            SetLevel( character.curLevel );
        }
        else
        {
            MakeUnequipped();
            SetLevel( character.curLevel );
        }

        // Checked last, after the equipped state is set. The max-level text replaces the status
        // label and hides the price button.
        if( character.curLevel == character.maxLevel )
        {
            isMaxLevel = true;
            buySoft.transform.parent.gameObject.SetActive( false );
            itemStatusLabel.text = "Fully\nUpgraded";
        }
    }

    /// <summary>
    /// Two seconds after a weapon list refresh, ends the tutorial. This happens only if the
    /// tutorial is unfinished and in the shotgun stage, the object is named "CharacterStoreItem_4",
    /// and its item is not "Shotgun".
    /// </summary>
    IEnumerator EndTutorial()
    {
        yield return new WaitForSeconds( 2.0f );

        GameObject temp = GameObject.FindGameObjectWithTag( "Tutorial" );
        if( temp != null )
        {
            TutorialManager tutorial = temp.GetComponent<TutorialManager>();

            if( !tutorial.FinishedLevel() && tutorial.BuyingShotGun() &&
                this.gameObject.name == "CharacterStoreItem_4" && thisItem.itemName != "Shotgun" )
            {
                tutorial.EndTutorial();
            }
        }
    }

    public void UpdateItem( WeaponItem weapon, int weaponIndex )
    {
        thisItem = weapon;
        // Started on every weapon refresh, so several of these waits can be pending at once.
        StartCoroutine( EndTutorial() );

        charSprite.spriteName = weapon.spriteName;
        index = weaponIndex;
        SetPrice( weapon );

        ResetItemGraphics();

        SetName( weapon.itemName.Split( ' ' )[0] );

        bool isDefaultLocked = false;

        // The weapon lock check goes through WeaponPanelManager when present, otherwise through
        // MPTGEquipManager.
        if( squadPanelMan.GetComponent<WeaponPanelManager>() == null )
        {
            isDefaultLocked = squadPanelMan.GetComponent<MPTGEquipManager>().CheckLock( index );
        }
        else
        {
            isDefaultLocked = squadPanelMan.GetComponent<WeaponPanelManager>().CheckLock( index );
        }

        if( isDefaultLocked )
        {
            MakeUnlocked();
            
            // isDefault is compared as a string. A default weapon in an unlocked slot is marked
            // owned before the ownership check, so it is shown as owned.
            if( weapon.isDefault == "true" )
            {
                weapon.isOwned = true;

                // Writes 1 under the item's ID only when no value exists yet, so an existing
                // stored value is kept.
                if( !PlayerPrefs.HasKey( weapon.itemID ) )
                    PlayerPrefs.SetInt( weapon.itemID, 1 );
            }
        }
        else if( !weapon.isOwned )
        {
            MakeLocked();
            SetLevel( weapon.curLevel );
            return;
        }

        if( weapon.isOwned )
        {
            DisablePurchase();
        }
        else
        {
            MakePurchasable();
            SetLevel( weapon.curLevel );
            return;
        }

        if( weapon.isEquipped )
        {
            MakeEquipped();
            SetLevel( weapon.curLevel );
        }
        else
        {
            MakeUnequipped();
            SetLevel( weapon.curLevel );
        }

        if( weapon.curLevel == weapon.maxLevel )
        {
            isMaxLevel = true;
            buySoft.transform.parent.gameObject.SetActive( false );
            itemStatusLabel.text = "Fully\nUpgraded";
        }
    }

    /// <summary>
    /// Follows the same state order as the other overloads, with the lock check on
    /// CustomizePanelManager. A customizable at max level shows "\nOwned" instead of
    /// "Fully\nUpgraded".
    /// </summary>
    public void UpdateItem( CustomizeItem customItem, int customIndex )
    {
        thisItem = customItem;
        charSprite.spriteName = customItem.spriteName;
        index = customIndex;
        SetPrice( customItem );

        ResetItemGraphics();

        SetName( customItem.itemName.Split( ' ' )[0] );

        if( squadPanelMan.GetComponent<CustomizePanelManager>().CheckLock( index ) )
        {
            MakeUnlocked();
        }
        else if( !customItem.isOwned )
        {
            MakeLocked();
            SetLevel( customItem.curLevel );
            return;
        }

        if( customItem.isOwned )
        {
            DisablePurchase();
        }
        else
        {
            MakePurchasable();
            SetLevel( customItem.curLevel );
            return;
        }

        if( customItem.isEquipped )
        {
            MakeEquipped();
            SetLevel( customItem.curLevel );
        }
        else
        {
            MakeUnequipped();
            SetLevel( customItem.curLevel );
        }

        if( customItem.curLevel == customItem.maxLevel )
        {
            isMaxLevel = true;
            buySoft.transform.parent.gameObject.SetActive( false );
            itemStatusLabel.text = "\nOwned";
        }
    }

    /// <summary>
    /// Returns the entry to its base look before the Make* methods run. It removes any "-locked" or
    /// "_locked" suffix added by MakeLocked and leaves isLocked true, so an entry counts as locked
    /// until MakeUnlocked runs.
    /// </summary>
    public void ResetItemGraphics()
    {
        buySoft.transform.parent.gameObject.SetActive( true );
        buySoft.transform.parent.collider.enabled = true;
        // Cuts the background sprite name at the first '-', so a name ending in "-locked" gets its
        // base name back.
        buySoft.transform.parent.Find( "Background" ).GetComponent<UISprite>().spriteName = buySoft.transform.parent.Find( "Background" ).GetComponent<UISprite>().spriteName.Split( '-' )[0];
        currencySprite.spriteName = currencySprite.spriteName.Split( '_' )[0];
        
		buySoft.color = Color.white;
        charSprite.spriteName = charSprite.spriteName.Split( '_' )[0];
        lockedGO.gameObject.SetActive(false);
        equipGO.gameObject.SetActive(false);
        ownedGO.gameObject.SetActive(false);
        buyGO.gameObject.SetActive(false);
        isOwned = false;
        isEquipped = false;
        isLocked = true;
        isMaxLevel = false;
    }

    /// <summary>
    /// The suffixes are appended, so this relies on ResetItemGraphics having stripped them first.
    /// Otherwise repeated calls would stack them.
    /// </summary>
    public void MakeLocked()
    {
        isLocked = true;

        buySoft.transform.parent.Find( "Background" ).GetComponent<UISprite>().spriteName += "-locked";
        currencySprite.spriteName += "_locked";

        // Disabling the price button's collider stops it from receiving presses while locked.
        buySoft.transform.parent.collider.enabled = false;

        charSprite.spriteName = charSprite.spriteName + "_locked";
        buySoft.color = Color.gray;
		lockedGO.gameObject.SetActive(true);
        itemStatusLabel.text = "LOCKED";
        itemStatusLabel.effectColor = Color.gray;

        // Replaces the price text written by SetPrice.
        buySoft.text = "LOCKED";
    }

    public void MakeUnlocked()
    {
        isLocked = false;
        lockedGO.gameObject.SetActive(false);
    }

    public void MakeEquipped()
    {
        isEquipped = true;
        itemStatusLabel.text = "UPGRADE";
        itemStatusLabel.effectColor = equippedColor;
        ownedGO.gameObject.SetActive(false);
        equipGO.gameObject.SetActive(true);

        if( removeBtn != null )
        {
            removeBtn.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// The status text is only rewritten for owned items. In UpdateItem, DisablePurchase has
    /// already set the same text and colour before this runs.
    /// </summary>
    public void MakeUnequipped()
    {
        if( removeBtn != null )
        {
            removeBtn.gameObject.SetActive( false );
        }

        isEquipped = false;

        if( isOwned )
        {
            itemStatusLabel.text = "UPGRADE";
            itemStatusLabel.effectColor = Color.green;
        }

        equipGO.gameObject.SetActive(false);
        ownedGO.gameObject.SetActive(true);
    }

    public void MakePurchasable()
    {
        isOwned = false;
        itemStatusLabel.text = "BUY NOW!";
        itemStatusLabel.effectColor = Color.yellow;
        ownedGO.gameObject.SetActive(false);
        buyGO.gameObject.SetActive(true);
    }

    public void DisablePurchase()
    {
        isOwned = true;
        itemStatusLabel.text = "UPGRADE";
        itemStatusLabel.effectColor = Color.green;
        ownedGO.gameObject.SetActive(true);
        buyGO.gameObject.SetActive(false);
    }

    public void PurchaseUpgrade()
    {
    }

    /// <summary>
    /// Colour priority: locked is white, unowned is yellow, owned is green, and owned and equipped
    /// uses equippedColor. Example: level 7 gives "L7".
    /// </summary>
    public void SetLevel( int currentLevel )
    {
        levelLabel.text = "L" + currentLevel;

        if( isLocked )
        {
			levelLabel.color = Color.white;
            return;
        }

        if( !isOwned )
        {
            levelLabel.color = Color.yellow;
            return;
        }

        levelLabel.color = Color.green;

        if( isEquipped )
        {
            levelLabel.color = equippedColor;
        }
    }

    public void SetName( string name )
    {
        // The printed size is multiplied by the label's current scale to get the on-screen width.
        // A width over 120 drops the scale to 18.
        Vector2 size = nameLabel.font.CalculatePrintedSize( name, true, UIFont.SymbolStyle.Colored );
        Vector2 trueSize = new Vector2( size.x * nameLabel.transform.localScale.x, size.y * nameLabel.transform.localScale.y );

        if( trueSize.x > 120 )
        {
            nameLabel.transform.localScale = new Vector3(18f, 18f, 0);
        }

        nameLabel.text = name;
    }

    /// <summary>
    /// Currency icon choice matches the currency names in SquadPanelManager.OpenConfirmWindow. The
    /// two named weapons use "timeGem" while unowned, other weapons use "darkOrb", and non-weapons
    /// keep their current icon.
    /// </summary>
    public void SetPrice( StoreItem item )
    {
        if( item.itemType == "Weapons" )
        {
            if( item.itemName == "Silent But Deadly" && !item.isOwned )
            {
                this.currencySprite.spriteName = "timeGem";
                this.currencySprite.transform.localScale = new Vector3( 32, 40, 0 );
                this.currencySprite.transform.localPosition = new Vector3( this.currencySprite.transform.localPosition.x, 5, this.currencySprite.transform.localPosition.z );
            }
            else if( item.itemName == "Dragon Fire" && !item.isOwned )
            {
                this.currencySprite.spriteName = "timeGem";
                this.currencySprite.transform.localScale = new Vector3( 32, 40, 0 );
                this.currencySprite.transform.localPosition = new Vector3( this.currencySprite.transform.localPosition.x, 5, this.currencySprite.transform.localPosition.z );
            }
            else
            {
                this.currencySprite.spriteName = "darkOrb";
                this.currencySprite.transform.localScale = new Vector3( 28, 28, 0 );
                this.currencySprite.transform.localPosition = new Vector3( this.currencySprite.transform.localPosition.x, 0, this.currencySprite.transform.localPosition.z );
            }
        }

        // A price six or more characters long, such as 100000, shrinks the price text to scale 19.
        if( item.price.ToString().Length >= 6 )
        {
            buySoft.transform.localScale = new Vector3( 19f, 19f, 0 );
        }

        buySoft.text = item.price.ToString();
    }

}
