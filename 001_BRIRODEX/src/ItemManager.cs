/*
 * Keeps the single shared store and currency state for the game. Gold, dark matter, time gems and
 * two storage levels are read from PlayerPrefs when Instance first builds the object, and each Add
 * or Spend call writes its balance straight back. Item catalogs are built from XML text assets
 * under Resources/itemXML. Abilities load in the constructor, characters, weapons and customize
 * items load on their first getter call, and mission store items load only when
 * CreateMissionStoreItems is called. Character and weapon levels are stored in PlayerPrefs under
 * each item's ID: SaveItemLevel writes them and the catalog builders read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public  class  ItemManager  {
                //Player prefs
	private  const  string  GOLDPATH	= "InvGold" ;
	private  const  string  DARKMATTERPATH = "InvDarkMatter";
	private  const  string  TIMEGEMPATH = "InvTimeGem";
	private  const  string  DARKMATTERLEVEL = "InvChamberLvl";
	private  const  string  TREASURELEVEL = "InvTreasureLvl";
	/// <summary>
	/// Levels are saved by name through ToString and read back with Enum.Parse, so renaming a
	/// member stops values saved under the old name from loading.
	/// </summary>
	private enum  StorageCapacityLevel  { 
		One = 0  , 
		Two, 
		Three, 
		Four, 
		Five, 
		Six, 
		Seven, 
		Eight, 
		Nine, 
		Ten
	 }
		//Store
		 private  Dictionary < int ,  StoreItem >  m_Store ;
	//Player Inventory + Currency
		 private  List < StoreItem >  m_Inventory ;

	        private  List < AbilityItem >  abilities  = new  List < AbilityItem > ();
	        // Player characters
	        private  List < CharacterItem >  characters  = new  List < CharacterItem > ();
	        /// <summary>
	        /// Starts at 999 so the first getter sees Count below it and builds the list; after a
	        /// build it equals the loaded count, so later calls skip reloading. numWeapons and
	        /// numCustom work the same way.
	        /// </summary>
	        private  int  numCharacters  = 999 ;
	        // Player weapons
	        private  List < WeaponItem >  weapons  = new  List < WeaponItem > ();
	        private  int  numWeapons  = 999 ;
	        // Player customization options
	        private  List < CustomizeItem >  customItems  = new  List < CustomizeItem > ();
	        private  int  numCustom  = 999 ;

            //storeitems
            private  List < MissionItem >  boosts  = new  List < MissionItem > ();
	        private  List < MissionItem >  sideArms  = new  List < MissionItem > ();
                        /// <summary>
                        /// Both getters return the live lists, which stay empty until
                        /// CreateMissionStoreItems runs, and callers share and can change them.
                        /// </summary>
                        public  List < MissionItem >  GetBoosts () { return boosts ; }
                        public  List < MissionItem >  GetSideArms () { return sideArms ; }
        private  int  m_Gold  ;
	private  int  m_DarkMatter  ;
	private  int  m_TimeGems  ;
	private  StorageCapacityLevel  TreasureChest ;
	private  StorageCapacityLevel  DarkMatterChamber ;

	private  static  ItemManager  _instance  ;

	/// <summary>
	/// Created on first access and kept from then on; there is no locking, and the constructor
	/// reads PlayerPrefs, so first access belongs on Unity's main thread.
	/// </summary>
	public  static  ItemManager  Instance
	{
		get { 
			if  (_instance == null ) {
				_instance  =  new  ItemManager ();
			}
			return  _instance  ;
		}
	}

	private  ItemManager ()
	{
		m_Store  =  new  Dictionary < int ,  StoreItem > ();
		m_Inventory  =  new  List < StoreItem > ();

		//Player prefs AHHH!!!
		m_Gold  =  PlayerPrefs .GetInt (GOLDPATH ,  0  );
		// Missing keys fall back to the defaults given here: 0 for gold and dark matter, 50 time
		// gems, and "One" for both storage levels.
		m_DarkMatter  =  PlayerPrefs .GetInt (DARKMATTERPATH ,  0  );
		m_TimeGems  =  PlayerPrefs .GetInt (TIMEGEMPATH ,  50  );
		string  tresureLevel  =  PlayerPrefs .GetString (TREASURELEVEL , "One" );
		string  matterLevel  =  PlayerPrefs .GetString (DARKMATTERLEVEL , "One" );
		// Enum.Parse throws when a stored string is not a member name, so a bad stored level stops
		// construction.
		TreasureChest  =  ( StorageCapacityLevel ) System . Enum . Parse ( typeof ( StorageCapacityLevel ),  tresureLevel );
		DarkMatterChamber  =  ( StorageCapacityLevel ) System . Enum . Parse ( typeof ( StorageCapacityLevel ),  matterLevel );
		// Abilities load eagerly here, unlike characters, weapons and customize items, which wait
		// for their getters.
		CreateAbilities ();
	}

	void  ReadinItems ()
	{

	}
         /// <summary>
         /// When the object is finalized, writes the current balances and both storage levels back
         /// to PlayerPrefs; the Add and Spend methods already save each change as it happens.
         /// </summary>
         ~ ItemManager ( )
	{
		PlayerPrefs .SetInt (GOLDPATH ,  m_Gold  );
		PlayerPrefs .SetInt (DARKMATTERPATH ,  m_DarkMatter  );
		PlayerPrefs .SetInt (TIMEGEMPATH ,  m_TimeGems  );
		PlayerPrefs .SetString (TREASURELEVEL ,  TreasureChest .ToString ());
		PlayerPrefs .SetString (DARKMATTERLEVEL ,  DarkMatterChamber .ToString ());
		PlayerPrefs .Save ();
	}

	/// <summary>
	/// Searches weapons, characters, abilities and customize items in that order and returns the
	/// first ID match, so an ID shared across kinds resolves to the earlier list. It does not
	/// trigger the lazy builds, so characters and weapons are only found after their getters have
	/// run. Mission items are not searched, and a miss logs and returns null.
	/// </summary>
	public  StoreItem GetStoreItemByID ( string  id ) {
		foreach ( WeaponItem  w  in  weapons )
		{
			if ( w.itemID  ==  id )
				return  w ;
		}
		foreach ( CharacterItem  c  in  characters )
		{
			if ( c.itemID  ==  id )
				return  c ;
		}
		foreach ( AbilityItem  a  in  abilities )
		{
			if ( a.itemID  ==  id )
				return  a ;
		}
		foreach ( CustomizeItem  e  in  customItems )
		{
			if ( e.itemID  ==  id )
				return  e ;
		}

		Debug .Log ( "ID: "  +  id  +  " was not found" );
		return  null ;
	}
                        /// <summary>
                        /// Persists level under the item's ID, the same key CreateCharacters and
                        /// CreateWeapons read for curLevel. For "Characters" and "Weapons" it also
                        /// updates every cached entry with that ID, marking it owned and refreshing
                        /// its level values; any other item type is only written to PlayerPrefs.
                        /// </summary>
                        public  void SaveItemLevel ( StoreItem  item  ,  int  level )
	{
		Debug .Log ( "Saving "  +  item .itemName  +  " at level: "  +  level  +  "with ID: "  +  item .itemID );
		PlayerPrefs .SetInt ( item .itemID ,  level );
		PlayerPrefs .Save ();
		switch  ( item .itemType )
		{
		case  "Characters" :
			for  (int  i  =  0 ;  i  <  characters .Count ;  i ++ )
			{
				        if ( item .itemID  ==  characters [ i ].itemID )
				{
				  characters [ i ].curLevel  =  level ;
                  characters [ i ].isOwned  =  true ;
                  characters [ i ].UpdateLevelValues ();
				}
			}
		    break ;
		case  "Weapons" :
			for  (int  i  =  0 ;  i  <  weapons .Count ;  i ++ )
			{
				if ( item .itemID  ==  weapons [ i ].itemID )
				{
				weapons [ i ].curLevel  =  level ;
				weapons [ i ].isOwned  =  true ;
				weapons [ i ].UpdateLevelValues ();
				}
			}
			break ;
		}
	}

	 /// <summary>
	 /// Rebuilds both lists from itemXML/missionStoreItems, clearing them first so repeated calls
	 /// do not duplicate entries. Only the first sideArms and first boosts element are read. Each
	 /// item needs id, name, sprite, cost and info children, and side arms also need type;
	 /// int.Parse throws on a non-integer cost.
	 /// </summary>
	 public  void CreateMissionStoreItems ( )
	{
		sideArms .Clear ();
		boosts .Clear ();
		XmlDocument  doc  =  new  XmlDocument ();
		// With no resolver, LoadXml does not fetch external resources such as DTDs named in the
		// text; every loader below sets this the same way.
		doc .XmlResolver  =  null ;
		TextAsset  asset  =  ( TextAsset ) Resources .Load ( "itemXML/missionStoreItems"  ,  typeof ( TextAsset ) );
		doc .LoadXml ( asset .text );
		//Parse the doc and create mission item objects
		XmlNodeList  sideArmList  =  doc .GetElementsByTagName ( "sideArms" )[ 0 ].SelectNodes ( "item" );
		XmlNodeList  boostList  =  doc .GetElementsByTagName ( "boosts" )[ 0 ].SelectNodes ( "item" );

		foreach  ( XmlNode  node  in  sideArmList )
		{
			string  itemId  =  node .SelectSingleNode ( "id" ).InnerText ;
			string  name  =  node .SelectSingleNode ( "name" ).InnerText ;
			string  sprite  =  node .SelectSingleNode ( "sprite" ).InnerText ;
			int  cost  =  int .Parse ( node .SelectSingleNode ( "cost" ).InnerText );
			string  info  =  node .SelectSingleNode ( "info" ).InnerText ;
			string  type  =  node .SelectSingleNode ( "type" ).InnerText ;
			MissionItem  newSideArm  =  new  MissionItem ( itemId ,   name ,   cost ,   sprite ,   info ,   type );
			sideArms .Add ( newSideArm );
		}

		foreach  ( XmlNode  node  in  boostList )
		{
			string itemId = node.SelectSingleNode ("id").InnerText;
			string name = node.SelectSingleNode("name").InnerText;
			string sprite = node.SelectSingleNode("sprite").InnerText;
			int cost = int.Parse (node.SelectSingleNode("cost").InnerText );
			string info = node.SelectSingleNode("info").InnerText ;
			// Boosts get the fixed type "boost" instead of a type read from the XML.
			MissionItem newBoost = new MissionItem (itemId ,  name ,   cost ,   sprite ,   info , "boost");
			boosts .Add (newBoost );
		}
		// Groups side arms by itemType; OrderBy is stable, so items of the same type keep their
		// file order. This assigns a new list, so a reference taken from GetSideArms before this
		// call keeps the refilled but unsorted list.
		sideArms  =  sideArms .OrderBy ( StoreItem  =>  StoreItem .itemType ).ToList ();
	}

	/// <summary>
	/// Returns the first side arm whose name matches, or a new default MissionItem when none does,
	/// so callers never get null.
	/// </summary>
	public MissionItem GetSideArmByName (string  name )
	{
	foreach ( MissionItem  m  in  sideArms )
	{
		if ( m .itemName  ==  name )
		{
		return m ;
		}
		}
		return new  MissionItem ();
	}

	/// <summary>
	/// Builds a fresh owned item named Magnet on each call; it is not taken from the side arm or
	/// boost lists.
	/// </summary>
	public MissionItem GetMagnet ()
	{
		MissionItem  temp  =  new  MissionItem ();
		temp .isOwned  =  true ;
		temp .itemName = "Magnet" ;
		return  temp ;
	}

	/// <summary>
	/// Rebuilds abilities from every ability element in itemXML/abilities, at any depth, in file
	/// order. Each element needs every child read below, or SelectSingleNode returns null and the
	/// InnerText access throws.
	/// </summary>
	void  CreateAbilities ()
	{
		abilities .Clear ();
		XmlDocument  doc  =  new  XmlDocument ();
		doc .XmlResolver  =  null ;
		TextAsset  asset  =  ( TextAsset ) Resources .Load ( "itemXML/abilities"  ,  typeof ( TextAsset ) );
		doc .LoadXml ( asset .text );
		//Parse the doc and create ability item objects
		XmlNodeList  itemList  =  doc .GetElementsByTagName ( "ability" );

		foreach  ( XmlNode  node  in  itemList )
		{
			AbilityItem  newAbility  =  new  AbilityItem ();
			newAbility .prefabName  =  node .SelectSingleNode ( "prefab" ).InnerText ;
			newAbility .itemID  =  node .SelectSingleNode ( "id" ).InnerText ;
			newAbility .itemName  =  node .SelectSingleNode ( "name" ).InnerText ;
			newAbility .spriteName  =  node .SelectSingleNode ( "sprite" ).InnerText ;
			newAbility .itemInfo  =  node .SelectSingleNode ( "info" ).InnerText ;
			newAbility .price  =  Convert .ToInt32 (node .SelectSingleNode ( "cost" ).InnerText );
			newAbility .tgLevel  =  Convert .ToInt16 (node .SelectSingleNode ( "tgLevel" ).InnerText );
			newAbility .damage  =  Convert .ToInt16 (node .SelectSingleNode ( "damage" ).InnerText );
			newAbility .length  =  Convert .ToInt16 (node .SelectSingleNode ( "length" ).InnerText );
			newAbility .cooldown  =  Convert .ToInt32 (node .SelectSingleNode ( "cooldown" ).InnerText );
			// Every loaded ability starts with a quantity of 1; quantity is not read from the XML.
			newAbility .quantity = 1;
			newAbility .upgradeInfo  =  node .SelectSingleNode ( "upgradeInfo" ).InnerText ;
			// Parsed with the invariant culture so a value like 1.5 reads the same on devices
			// whose locale uses a decimal comma.
			newAbility .radius  =  float .Parse (node .SelectSingleNode ( "radius" ).InnerText ,  System .Globalization .CultureInfo .InvariantCulture );
			newAbility .abilityLevel  =  Convert .ToInt32 (node .SelectSingleNode ( "abilityLevel" ).InnerText );
			newAbility .owner  =  node .SelectSingleNode ( "owner" ).InnerText ;
			newAbility .shortName  =  node .SelectSingleNode ( "shortName" ).InnerText ;
			abilities .Add ( newAbility );
		}
	}

	 /// <summary>
	 /// Returns a new default AbilityItem instead of null when no ID matches.
	 /// </summary>
	 public AbilityItem  GetAbilityByID (string id )
	{
		foreach  ( AbilityItem  a  in abilities )
		{
			if ( a .itemID  ==  id ) 
			{
				return  a ;
			}
			
		}
		return new AbilityItem ();
	}

	/// <summary>
	/// The first ability with this display name wins; string.Empty means no match, as in
	/// GetAbilityPrefabByID.
	/// </summary>
	public string GetAbilityIDByName(string name )
	{
		foreach (AbilityItem a in abilities)
		{
			if (a .itemName  ==  name )
			{
				return a .itemID ;
			}
		}
		return string.Empty;
	}

	public string GetAbilityPrefabByID (string id )
	{
		foreach (AbilityItem a in abilities)
		{
			if (a .itemID  ==  id )
			{
				return a .prefabName ;
			}
		}
		return string.Empty;
	}

	public List < AbilityItem >  GetAbilities () { return abilities ; }

	/// <summary>
	/// Treats the entry right after a match as its upgrade when both share a name. Example: with
	/// abilities [{id "a1", name "Fire"}, {id "a2", name "Fire"}], asking for "a1" matches at i = 0
	/// and returns the "a2" entry. For the last entry, or when the next name differs, it falls back
	/// to GetAbilityByID, which returns the ability itself or a new default AbilityItem.
	/// </summary>
	public AbilityItem GetAbilityUpgrade (string id )
	{
		int i = 0 ;
		foreach ( AbilityItem  a  in abilities )
		{
			// i tracks a's position, so abilities[i] is a; stopping here keeps i+1 inside the
			// list.
			if ( i+1 >= abilities .Count ) { break;}
			if ( a .itemID  ==  id  &&  abilities [ i+1].itemName  ==  abilities [ i ].itemName )
			{
				return abilities [ i+1];
			}
			i++;
		}

		return GetAbilityByID ( id );
	}


	 /// <summary>
	 /// Builds characters from itemXML/characters in file order, and sortIndex records that order.
	 /// Each level under upgrade becomes a {cost, health} pair in upgradeValues, and each level
	 /// under storeValues becomes a health value. Both are indexed by position inside their parent
	 /// element.
	 /// </summary>
	 void CreateCharacters ()
	{
		characters .Clear ();
		XmlDocument  doc  =  new  XmlDocument ();
		doc .XmlResolver  =  null ;
		TextAsset  asset  =  ( TextAsset )Resources .Load ( "itemXML/characters"  ,  typeof( TextAsset ) );
		doc .LoadXml ( asset .text );
		XmlNodeList  itemList  =  doc .GetElementsByTagName ( "item" );
		int  sortIndex  =  0 ;
		foreach  ( XmlNode  node  in  itemList )
		{
			CharacterItem  item  =  new  CharacterItem ();
			item .itemName  =  node .SelectSingleNode ( "name" ).InnerText ;
			item .spriteName  =  node .SelectSingleNode ( "spriteName" ).InnerText ;
			item .prefabName  =  node .SelectSingleNode ( "prefabName" ).InnerText ;
			item .abilityName  =  node .SelectSingleNode ( "ability" ).InnerText ;
			item .defaultWeapon  =  node .SelectSingleNode ( "defaultWeapon" ).InnerText ;
			item .itemID  =  node .SelectSingleNode ( "id" ).InnerText ;
			item .characterInfo  =  node .SelectSingleNode ( "characterInfo" ).InnerText ;
			 XmlNode  upgradeNode  =  node .SelectSingleNode ( "upgrade" );
			 XmlNodeList  levelList  =  upgradeNode .SelectNodes ( "level" );
			 XmlNode  storeNode  =  node .SelectSingleNode ( "storeValues" );
			 XmlNodeList  storeList  =  storeNode .SelectNodes ( "level" );
			int  i  =  0 ;
			foreach  ( XmlNode  upgradeLevel  in  levelList )
			{
				item .upgradeValues[i ]  =  new  int [2]
				{
					int .Parse (upgradeLevel .SelectSingleNode ( "cost" ).InnerText ),
					int .Parse (upgradeLevel .SelectSingleNode ( "health" ).InnerText ) 
				};
			   i++;
			}
			int s = 0;
			foreach (XmlNode storeLevel in storeList )
			{
			item .storeValues[s ] = int.Parse (storeLevel .SelectSingleNode( "health" ).InnerText );
			s++;
			}
			item .unlock  =  node .SelectSingleNode ( "unlock" ).InnerText ;
			item .sortIndex  =  sortIndex ;

			// A saved level under the item's ID wins; otherwise the character starts at level 1.
			if ( PlayerPrefs .HasKey ( item .itemID ) )
			{
				item .curLevel  =  PlayerPrefs .GetInt (item .itemID );

			}else {
				item .curLevel  =  1 ;
			}

			// For these two names a level-1 key is stored when none exists, after curLevel was
			// already set to 1 above; no PlayerPrefs.Save follows here.
			if  ( item .itemName  ==  "Retro"  ||  item .itemName  ==  "Blackbeard" )
			{
				if ( !PlayerPrefs.HasKey (item .itemID ) )
				{
					PlayerPrefs.SetInt (item .itemID ,1 );
				}
			}

			item .UpdateIsOwned ();
			item .UpdateLevelValues ();
			characters .Add ( item );
			sortIndex++;
		}
		numCharacters  =  characters .Count ;
	}

	        // Get Characters

	public  List < CharacterItem >  GetCharacters ()
	{
		// Builds the list on first use, as described at numCharacters.
		if  ( characters .Count  <  numCharacters )
		{
			CreateCharacters ();
		}
		return  characters ;
	}

	public CharacterItem GetCharacterByName (string name )
	{
		if  ( characters .Count  <  numCharacters )
		{
			CreateCharacters ();
		}
		foreach  ( CharacterItem  c  in  characters )
		{
			if ( c .itemName  ==  name )
			{
				return  c ;
			}
		}
		return null ;
	}

	   public CharacterItem  GetCharacterByID (string id )
	{
		if  ( characters .Count  <  numCharacters )
		{
			CreateCharacters ();
		}
		foreach  ( CharacterItem  c  in  characters )
		{
			if ( c .itemID  ==  id )
			{
				return  c ;
			}
		}
		return null ;
	}

	//get character by prefab name
	public  string GetCharacterNameByPrefab (string prefab )
	{
	// Unlike the other character lookups this does not build the list, so it returns string.Empty
	// until GetCharacters or another lookup has run.
	foreach  ( CharacterItem  c  in  characters )
		{
			if ( c .prefabName  ==  prefab )
			{
				return  c .itemName ;
			}
		}
		return  string .Empty ;
	}

	                /// <summary>
	                /// Builds weapons from itemXML/weapons like CreateCharacters, but upgrades sit
	                /// under "upgrades". Each upgrade level becomes {cost, damage, range, fireRate,
	                /// accuracy}, and each store level becomes {damage, range, accuracy}.
	                /// </summary>
	                public  void CreateWeapons ( )
	{
		weapons .Clear ();
		XmlDocument  doc  =  new  XmlDocument ();
		doc .XmlResolver  =  null ;
		TextAsset  asset  =  (TextAsset) Resources .Load ( "itemXML/weapons" ,  typeof (TextAsset ));
		doc .LoadXml ( asset .text );
		//Parse the doc and create weapon item objects
		XmlNodeList  itemList  =  doc .GetElementsByTagName ( "item" );
		int  sortIndex  =  0 ;
		foreach  ( XmlNode  node  in  itemList )
		{
			WeaponItem  item  =  new  WeaponItem ();
							item .itemName  =  node .SelectSingleNode ( "name" ).InnerText ;
							item .spriteName  =  node .SelectSingleNode ( "spriteName" ).InnerText ;
							item .prefabName  =  node .SelectSingleNode ( "prefabName" ).InnerText ;
							item .isDefault  =  node .SelectSingleNode ( "isDefault" ).InnerText ;
							item .itemID  =  node .SelectSingleNode ( "id" ).InnerText ;
							item .weaponInfo  =  node .SelectSingleNode ( "weaponInfo" ).InnerText ;
							 XmlNode  upgradeNode  =  node .SelectSingleNode ( "upgrades" );
							 XmlNodeList  levelList  =  upgradeNode .SelectNodes ( "level" );
							 XmlNode  storeNode  =  node .SelectSingleNode ( "storeValues" );
							 XmlNodeList  storeList  =  storeNode .SelectNodes ( "level" );
							int  i  =0 ;
				foreach ( XmlNode  upgradeLevel  in  levelList )
				{
					item .upgradeValues [ i ]  =  new  int [5]
				{
						int .Parse (upgradeLevel .SelectSingleNode ( "cost" ).InnerText   ),
						int .Parse (upgradeLevel .SelectSingleNode ( "damage" ).InnerText   ),
						int .Parse (upgradeLevel .SelectSingleNode ( "range" ).InnerText   ) ,
						int .Parse (upgradeLevel .SelectSingleNode ( "fireRate" ).InnerText   ) ,
						int .Parse (upgradeLevel .SelectSingleNode ( "accuracy" ).InnerText   )
					};
				   i ++;
				}
				int s = 0;
				foreach (XmlNode storeLevel in storeList )
				{
					item .storeValues [ s ]  =  new  int [3]
			       {
						int .Parse (storeLevel .SelectSingleNode ( "damage" ).InnerText   ),
						int .Parse (storeLevel .SelectSingleNode ( "range" ).InnerText   ) ,
						int .Parse (storeLevel .SelectSingleNode ( "accuracy" ).InnerText   )
					};
			s ++;
				}

							item .unlock  =  node .SelectSingleNode ( "unlock" ).InnerText ;
							// isDefault is read a second time into defaultWeapon, so both fields
							// hold the same text.
							item .defaultWeapon  =  node .SelectSingleNode ( "isDefault" ).InnerText ;
							item .sortIndex  =  sortIndex ;

				if ( PlayerPrefs .HasKey ( item .itemID ) )
				{
					item .curLevel  =  PlayerPrefs .GetInt (item .itemID );

				}else {
					item .curLevel  =  1 ;
				}

				item .UpdateIsOwned ();
				item .UpdateLevelValues ();
				weapons .Add (item );
				sortIndex++;
							
		}
		numWeapons  =  weapons .Count ;
	}

	 /// <summary>
	 /// Clears the equipped flag on the cached weapons only; it does not load them if GetWeapons
	 /// has not run.
	 /// </summary>
	 public void  UnequipAllWeapons ()
	  {
		foreach  ( WeaponItem  w  in  weapons )
		  {
			w .isEquipped  =  false ;
		  }
	  }

	                // Get Weapons

	public  List < WeaponItem >  GetWeapons ()
	{
		if  ( weapons .Count  <  numWeapons )
		{
			CreateWeapons ();
		}
		return  weapons ;
	}

	public WeaponItem GetWeaponByName (string name )
	{
		if  ( weapons .Count  <  numWeapons )
		{
			CreateWeapons ();
		}
		foreach  ( WeaponItem  w  in  weapons )
		{
			if ( w .itemName  ==  name )
			{
				return  w ;
			}
		}
				return null ;
	}

	public WeaponItem GetWeaponByPrefabName (string name )
	{
		if  ( weapons .Count  <  numWeapons )
		{
			CreateWeapons ();
		}
		foreach  ( WeaponItem  w  in  weapons )
		{
			if ( w .prefabName  ==  name )
			{
				return  w ;
			}
		}
				return null ;
	}

	/// <summary>
	/// Customize items take their price from the XML and read no saved level, and defaultWeapon is
	/// fixed to "false".
	/// </summary>
	public  void CreateCustomizeItems ()
	{
		customItems .Clear ();
		XmlDocument  doc  =  new  XmlDocument ();
		doc .XmlResolver  =  null ;
		TextAsset  asset  =  ( TextAsset ) Resources .Load ( "itemXML/customizables" ,  typeof ( TextAsset ));
		doc .LoadXml ( asset .text );
		//Parse the doc and create customize item objects
		XmlNodeList  itemList  =  doc .GetElementsByTagName ( "item" );
		int  sortIndex  =  0 ;
		foreach  ( XmlNode  node  in  itemList )
		{
			CustomizeItem  item  =  new  CustomizeItem ();
			item .itemName  =  node .SelectSingleNode ( "name" ).InnerText ;
			item .spriteName  =  node .SelectSingleNode ( "spriteName" ).InnerText ;
			item .prefabName  =  node .SelectSingleNode ( "prefabName" ).InnerText ;
			item .itemID  =  node .SelectSingleNode ( "id" ).InnerText ;
			item .equipSlot  =  node .SelectSingleNode ( "equipSlot" ).InnerText ;
			item .price  =  int .Parse (node .SelectSingleNode ( "cost" ).InnerText );
			item .defaultWeapon  =  "false" ;
			item .UpdateIsOwned ();
			customItems .Add (item );
			sortIndex++;
		}
		numCustom  =  customItems .Count ;
	}

	// Get Customize Items
	public  List < CustomizeItem >  GetCustomItems ()
	{
		if  ( customItems .Count  <  numCustom )
		{
			CreateCustomizeItems ();
		}
		// Every fetch clears all equipped flags, so callers must set equip state again after each
		// call.
		UnequipCustomItems ();
		Debug .Log ( customItems .Count );
		return  customItems ;
	}

	 public void  UnequipCustomItems ()
	 {
		foreach  ( CustomizeItem  c  in  customItems )
		{
			c .isEquipped  =  false ;
		}
	 }

	//Add chrono or scroll
	 public void AddCollectible ( string  id )
	 {
		//change player prefs to reflect collectible
		PlayerPrefs .SetInt ( id , 1);
		PlayerPrefs .Save ();
		// The text before the first underscore picks the counter: "Chrono_3" gives "Chrono" and
		// raises collectedFacts, and "Scroll_3" raises collectedScrolls. An ID with no underscore
		// is used whole, and any other prefix is only saved. Both counters need an active object
		// named MissionController with that component.
		string test = id .Split('_' )[0];
		switch ( test  )
		{
		case  "Chrono":
			GameObject .Find ( "MissionController" ).GetComponent < MissionController > ().collectedFacts++;
			break;
		case  "Scroll":
			GameObject .Find ( "MissionController" ).GetComponent < MissionController > ().collectedScrolls++;
			break;
		}
	 }

        public void  AddArtifact ( int nValue  )
        {


        }

        /// <summary>
        /// Returns the gold capacity when isGold is true, otherwise the dark matter capacity. Only
        /// level One has a case, giving 100000000; any other level returns the starting value 0.
        /// </summary>
        public  int  GetCapacity ( bool  isGold )
	{
		int  retVal =  0 ;
		if  (isGold )
		{
			switch ( TreasureChest )
			{
			case  StorageCapacityLevel .One :
				retVal  =  100000000 ;
				break ;
			}
		}
				else
				{
			switch ( DarkMatterChamber )
			{
			case  StorageCapacityLevel .One :
				retVal  =  100000000 ;
				break ;
			}
		}
		return  retVal ;
	}
        // Currency Methods
        public  void AddGold ( int  gold )
		{
				m_Gold  +=  gold ;
		// Adds first, then clamps to the capacity. Example at level One: 99999990 gold plus 50
		// gives 100000040, which is clamped to 100000000.
		int  goldCapacity  =  GetCapacity ( true );

		if  (m_Gold  >  goldCapacity )
				{
			m_Gold  =  goldCapacity ;
		}
				PlayerPrefs .SetInt (GOLDPATH ,  m_Gold );
				PlayerPrefs .Save ();
		}

		public int  GetGold ()
		{
				return m_Gold ;
		}

		/// <summary>
		/// Deducts and saves only when the balance covers the amount. Spending exactly the balance
		/// leaves 0, and a larger amount returns false with nothing changed; SpendTimeGem and
		/// SpendDarkMatter follow the same rule.
		/// </summary>
		public bool SpendGold (int gold)
		{
				if ( gold  <= m_Gold)
				{
						m_Gold  -=  gold ;

			PlayerPrefs .SetInt ( GOLDPATH ,  m_Gold );
			PlayerPrefs .Save ();
						return  true ;
				}
				return false ;
		}

		public void AddTimeGems (int gems)
		{
				// Time gems have no capacity, unlike gold and dark matter.
				m_TimeGems  +=  gems ;

		PlayerPrefs .SetInt (TIMEGEMPATH ,  m_TimeGems );
				PlayerPrefs .Save ();
		}

		public int GetTimeGems ()
		{
				return m_TimeGems ;
		}

		public bool SpendTimeGem (int gems)
		{
				if (gems  <=  m_TimeGems)
				{
						m_TimeGems  -=  gems ;

				PlayerPrefs .SetInt ( TIMEGEMPATH ,  m_TimeGems );
				PlayerPrefs .Save ();
						return true ;
				}
				return false ;
		}


		/// <summary>
		/// Same add-then-clamp flow as AddGold, using the dark matter chamber's capacity.
		/// </summary>
		public void AddDarkMatter ( int  darkmatter )
		{
				m_DarkMatter  +=  darkmatter ;
		int  matterCapacity  =  GetCapacity ( false );


		if  (m_DarkMatter  >  matterCapacity )
				{
						m_DarkMatter  =  matterCapacity ;
		}

				PlayerPrefs .SetInt (DARKMATTERPATH ,  m_DarkMatter );
				PlayerPrefs .Save ();
		}

		public int GetDarkMatter ()
		{
				return m_DarkMatter ;
		}

		public bool SpendDarkMatter (int matter)
		{
				if ( matter  <=  m_DarkMatter)
				{
						m_DarkMatter  -=  matter ;

			PlayerPrefs .SetInt (DARKMATTERPATH ,  m_DarkMatter );
			PlayerPrefs .Save ();
						return true ;
				}
				return false ;
		}

                public  void ForceSave ()
	{
	
		
	}

}
