using UnityEngine;
using System.Collections;

/// <summary>
/// Tracks player level and XP. PlayerLevel is zero-based and is used as an index into XpPerLevel.
/// </summary>
public class PlayerLevelCollection : MonoBehaviour {
	
	[SerializeField]
	public int[] XpPerLevel;
	
	public int PlayerLevel;
	public int PlayerCurrentXP;
	public int TMLevel;
	
	private GameObject TM;
	
	private int maxLevel = 19;
	private bool loadInChanges = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	//Get player level
	public int GetPlayerLevel() {
		// PlayerLevel is zero-based, so stored level 0 is shown as level 1.
		return PlayerLevel + 1;
	}
	
	// Update is called once per frame
	void Update () {
		//Grab the TM if necessary, get his level
		if(TM == null && Application.loadedLevelName == "MP Editor") {
			TM = GameObject.FindGameObjectWithTag("MP_Base");
			if(TM != null){
				// The level of the MP_Base object is read from its current upgrade index.
				TMLevel = TM.GetComponent<UpgradeStatCollection>().Level[TM.GetComponent<UpgradeStatCollection>().currentIndex];
			}
		}else if(Application.loadedLevelName == "MP Editor"){
			TMLevel = TM.GetComponent<UpgradeStatCollection>().Level[TM.GetComponent<UpgradeStatCollection>().currentIndex];
		}
		// Goes up at most one level per frame, and XP left over is dropped. maxLevel 19 caps the
		// shown level at 20, and XpPerLevel needs at least 19 entries.
		if(PlayerLevel < maxLevel && PlayerCurrentXP >= XpPerLevel[PlayerLevel]){
			PlayerLevel ++;
			PlayerCurrentXP = 0;
			//Update the HUD
			StartCoroutine(DelayedHUDUpdate());
		}
	}
	//Increase total player XP
	public void AddXP(int amount) {
		PlayerCurrentXP += amount;
		
		//Update the HUD
		StartCoroutine(DelayedHUDUpdate());
	}
	
	private IEnumerator DelayedHUDUpdate() {
		// Waits until the end of the frame, so a level-up made in Update is shown by the HUD.
		yield return new WaitForEndOfFrame ();
		if(Application.loadedLevelName == "MP Editor") {
			//Update player XP
			GameObject.Find ("MPEditorHUD").GetComponent<MPHUDManager>().UpdatePlayerInfo();
		}
	}
}
