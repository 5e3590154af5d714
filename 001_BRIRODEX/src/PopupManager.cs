/*
 * Drives one popup whose behavior depends on m_Type. HandleClick handles Close, which destroys the
 * popup (for BattleMode it first restores time scale, input, a saved flag and the timer), and Buy,
 * which starts the purchase coroutine for Magnet, SilentButtDeadly or RemoveAds. VikingBoss and
 * EndOfGame popups slide in with a HOTween sequence at start. The VikingBoss popup then freezes
 * the game until OnDestroy undoes it, and Update keeps the pointer sprites pulsing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class PopupManager : MonoBehaviour {

	public enum PopupType{Magnet, SilentButtDeadly, BattleMode, VikingBoss, EndOfGame, Objectives, RemoveAds}
	public PopupType m_Type;
	public GameObject m_PopupWindow = null;
	/// <summary>
	/// Update reads this array's length every frame, so it must hold an array, even an empty one.
	/// </summary>
	public GameObject[] m_Pointers = null;
	public GameObject m_SecondaryWindow = null;
	Sequence animSeq;
	
	float m_fAlpha = 1f;
	float m_fAlpha2 = 1f;
	
	float m_fMod2 = -1.5f;
	float m_fStart2 = 1.5f;
	
	float m_fStart = 3f;
	float m_fMod = -1.5f;

	public void HandleClick(string name){
		switch(name){
			case "Close":
				if(m_Type == PopupType.BattleMode){
						Time.timeScale = 1f;
						Camera.main.transform.GetComponent<TerrainInput>().ToggleInput(true);
						
						PlayerPrefs.SetInt("BattleModePopup", 1);
						PlayerPrefs.Save();
						GameManager.Instance.StartTimer();
						Destroy(gameObject);
				}else{
					

					
					Destroy(gameObject);
				}
				break;
			case "Buy":
				if(m_Type == PopupType.Magnet){
					StartCoroutine(BuyMagnet());
				}else if(m_Type == PopupType.SilentButtDeadly){
					StartCoroutine(BuySDB());
				}else if(m_Type == PopupType.RemoveAds){
					StartCoroutine(BuyRemoveAds());
				}
				
				break;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(m_Type == PopupType.VikingBoss){
				// The freeze is chained to the end of the one-second slide, so the popup is in
				// place before time stops.
				animSeq = new Sequence(new SequenceParms().OnComplete(FadeOut));
				animSeq.Append(HOTween.To(m_PopupWindow.transform, 1, "localPosition", Vector3.zero));
				animSeq.Play();
		}
		if(m_Type == PopupType.EndOfGame){
				animSeq = new Sequence(new SequenceParms().OnComplete(CompletedMove));
				animSeq.Append(HOTween.To(m_PopupWindow.transform, 1, "localPosition", new Vector3(0, 47.9436f, -460.8886f)));
				animSeq.Play();
		}
		
	}
	
	void FadeOut(){
		StartCoroutine(WaitForFreeze());
	}
	
	void CompletedMove(){
	}
	void Update () {
		// Alpha moves by the current rate times the fixed step each frame and bounces between 0.01
		// and 1. The first fall uses -1.5; after that it rises at +3 and falls at -3.
		// Time.fixedDeltaTime does not change with timeScale, so the pulse keeps running while the
		// game is frozen.
		m_fAlpha += m_fMod * Time.fixedDeltaTime;
		
		if(m_fAlpha < .01f){
			m_fMod = m_fStart;
			m_fAlpha = .01f;
		}
		
		if(m_fAlpha > 1f){
			m_fMod = -m_fStart;
			m_fAlpha = 1f;
		}
		
		for(int i = 0; i < m_Pointers.Length; i++){
			if(m_Pointers[i].activeSelf){
				m_Pointers[i].GetComponent<UISprite>().alpha = m_fAlpha;
			}
		}	
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so the half-second delay passes before timeScale drops to
	/// 0.
	/// </summary>
	IEnumerator WaitForFreeze(){
		yield return new WaitForSeconds(.5f);
		Camera.main.transform.GetComponent<TerrainInput>().ToggleInput(false);
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
		Time.timeScale = 0f;
	}
	
	void OnDestroy(){
		// Destroying a BattleMode or VikingBoss popup resumes time; only VikingBoss also restores
		// input and enemies and destroys its pointers.
		if(m_Type == PopupType.BattleMode || m_Type == PopupType.VikingBoss){
			Time.timeScale = 1f;
		}
		
		if(m_Type == PopupType.VikingBoss){
			Camera.main.transform.GetComponent<TerrainInput>().ToggleInput(true);
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
		
			for(int i = 0; i < m_Pointers.Length; i++){
				Destroy(m_Pointers[i]);
			}
		}
	}
	IEnumerator BuySDB(){
		
		// With fewer than 250 time gems, the treasures screen opens and the popup stays.
		if(ItemManager.Instance.GetTimeGems() >= 250){
			ItemManager.Instance.SpendTimeGem(250);
			WeaponItem temp = ItemManager.Instance.GetWeaponByName("Silent But Deadly");
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if(temp != null){
				PlayerPrefs.SetInt(temp.itemID, 1);
				PlayerPrefs.Save();
				
	            string weaponToLoad = temp.prefabName;
	            // The prefab variant follows the weapon level: up to 5 uses the base name, above 5
	            // up to 10 adds _lvl2, and above 10 adds _lvl3. For example, level 7 loads
	            // Weapons/Mission/<name>_lvl2.
	            if (temp.curLevel > 5 && temp.curLevel <= 10)
	            {
	                weaponToLoad = weaponToLoad + "_lvl2";
	            }
	            if (temp.curLevel > 10)
	            {
	                weaponToLoad = weaponToLoad + "_lvl3";
	            }
	        	GameObject tempWeapon = Resources.Load("Weapons/Mission/" + weaponToLoad) as GameObject;
            
				GameObject weapon_go = Instantiate(tempWeapon, Vector3.zero, Quaternion.identity) as GameObject;
				Weapon weapon = weapon_go.GetComponent<Weapon>();
				
				weapon.weaponInfo = temp;
				
				Debug.Log(temp.itemName + " is level: " + temp.curLevel);
				player.GetComponent<Player>().AttachWeapon(weapon);
				
				GameObject.Find ("HUD").GetComponent<HUDManager>().UpdateCurrency();
				
				Destroy(gameObject);
			}else{
				Destroy(gameObject);
			}
		}else{
			
			GameObject.Find ("HUD").GetComponent<HUDManager>().OpenTreasures();
		}
		// Each purchase coroutine does all its work in the first frame; the closing yield only
		// makes it a valid iterator.
		yield return null;
	}
	
	IEnumerator BuyMagnet(){
		if(ItemManager.Instance.GetTimeGems() >= 100){
			ItemManager.Instance.SpendTimeGem(100);
			GameObject.Find ("HUD").GetComponent<HUDManager>().UpdateCurrency();
			GameObject.Find ("MissionController").GetComponent<PickupSpawner>().SpawnMagnet();
			
			PlayerPrefs.SetInt("Magnet", 1);
			PlayerPrefs.Save();
			
			Destroy(gameObject);
		}else{
			GameObject.Find ("HUD").GetComponent<HUDManager>().OpenTreasures();
		}
		yield return null;
	}	
	IEnumerator BuyRemoveAds(){
		if(ItemManager.Instance.GetTimeGems() >= 100){
			ItemManager.Instance.SpendTimeGem(100);
			GameObject.Find ("HUD").GetComponent<HUDManager>().UpdateCurrency();
			
			PlayerPrefs.SetInt("BoughtNoAds", 1);
			PlayerPrefs.Save();
			
			Destroy(gameObject);
		}else{
			GameObject.Find ("HUD").GetComponent<HUDManager>().OpenTreasures();
		}
		yield return null;
	}	
}
