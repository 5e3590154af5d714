using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Builds up a resource over time, up to productionCap, and lets the player collect it as whole
/// units. Production only runs in the MP Editor scene.
/// </summary>
public class ProductionCollection : MonoBehaviour {
	/*******************************************************/
	private GameObject collectionHUD;
	private UISprite collectionSprite;
	public ProductionType pType;
	/*******************************************************/
	//Storable Variable
	public int currentProductionValue; //Value that can be collected
	/// <summary>
	/// The exact amount keeps fractions between ticks. Only the truncated integer can be collected.
	/// </summary>
	public float exactAmount; //Exact amount produced, before rounding
	public float productionRatePerHour = 100; //How many of the resource it produces in an hour (1 for Core, 100 for Reactor)
    public float productionCap = 250; //Maximum limit of production (1 for Core, 100 for Reactor)
	private DateTime localTimer; //When the last collection from the timer was triggered
	private DateTime lastKnownTime; //Store the first time the scene was opened
	private bool endCondition; //Restrict the updates from happening to the building
    public bool boostified; //Bool to track if the buildings have any boosters attached
    private DateTime boostStartTime; //Track boosting duration for rendering and refunds
	/*******************************************************/
	//Debug
	private bool inEditor; //Causes the script to do nothing if not in editor at all
	/*******************************************************/
	//State Variables
	private bool loaded; //Detects if this is the piece is being loaded (saved MS/TC loading or editor)
    
	private bool freezeProduction; //Detects if production should cease (when it's been attacked or being edited)
    
	/*******************************************************/
	//Animation Variables
	public GameObject pickupFX;
	private float pickTimer;
	/*******************************************************/
	private float activeTimer;
	
	private GameObject collectLabelContainer;
    private UILabel collectLabel;
	
    public enum ProductionType{
        DM,
        Gold,
        Both
    }
	// Use this for initialization
	void Start () {
		if(Application.loadedLevelName == "MP Editor") {
			inEditor = true;
			// Starts as true so the first Update can start a production tick.
			endCondition = true;
			
			//Spawn HUD
			SpawnCollectionUI();
			bProd = gameObject.GetComponent<BuildingProduction>();
		}
	}
	
	//Happens once
	public void IsLoaded(bool state) {
		loaded = state;
		// Production goes on from the saved worth (whole units).
		exactAmount = currentProductionValue;
	}
	
	public void IsBoosting(int state) {
		if(state == 1){
			boostified = true;
		}else{
			boostified = false;
		}
	}
	
	public int GetBoosting() {
		if(boostified == true){
			return 1;
		}
		return 0;
	}
	
	public void FreezeProduction(bool state) {
		freezeProduction = state;
	}
	
	//Happens once
	public void ApplyBoost() {
		boostified = true;
		boostStartTime = System.DateTime.UtcNow;
	}
	
    public AudioSource m_CollectSound;
	BuildingProduction bProd;
	
	// Update is called once per frame
	void Update () {
		if(bProd == null){
			bProd = gameObject.GetComponent<BuildingProduction>();
		}
		// No production while the building is still being built.
		if(inEditor && bProd.IsBuilding () != 1) {
			if(!freezeProduction){
				if(loaded){
					loaded = false;
				}
				//If the cap isn't breached and the endCondition is there to prevent update loops, produce and track timer
				if(currentProductionValue < productionCap && endCondition){
					if(boostified) {
						//If 24 hours have passed since the boost started, take it away
						if(System.DateTime.UtcNow.Subtract(boostStartTime).TotalHours >= 24) {
							boostified = false;
						}
					}
					endCondition = false;
					StartCoroutine(TrackProduction());
				}
			}else{
				collectionHUD.gameObject.SetActive (false);
			}
			
			//Collect Animation for the FX so the player knows they did something
			if(pickupFX != null && pickupFX.activeSelf){
				pickTimer += Time.deltaTime;
				if(pickTimer >= 6){
					pickupFX.transform.GetComponentInChildren<ParticleSystem>().Stop();
					pickupFX.SetActive (false);
					pickTimer = 0;
				}
			}
		}
	}
	
	IEnumerator TrackProduction() {
		yield return new WaitForSeconds (1);
		
        if(!boostified)
        {
            // Adds one second's share of the hourly rate per tick. At 100 per hour that is about
            // 0.0278 each second.
            AddProduction((productionRatePerHour / 3600));
        }
        else
        {
            // A boost doubles the rate.
            AddProduction(2 * (productionRatePerHour / 3600));
        }
		
		activeTimer = 0;
		
		//If past a certain amount, display the Collect UI to the player
		if(((float)currentProductionValue/productionCap) >= 0.005f){
			DisplayCollectUI();
		}
		
		yield return new WaitForEndOfFrame();
		
		if(endCondition == false) {
			endCondition = true;
		}
	}
	
	private void SpawnCollectionUI() {
		collectionHUD = Instantiate(Resources.Load ("HUD/MPCollect"), transform.position, Quaternion.identity) as GameObject;
		collectionHUD.name = "Collect";
		collectionSprite = collectionHUD.transform.Find ("Offset").Find ("collectType").GetComponent<UISprite>();
		collectionHUD.GetComponentInChildren<buttonHandler>().panelController = gameObject;
		collectionHUD.transform.parent = transform;
		collectionHUD.gameObject.SetActive (false);
		
		collectLabelContainer = Instantiate(Resources.Load ("HUD/MPCollectLabel"), transform.position, Quaternion.identity) as GameObject;
		collectLabelContainer.transform.parent = transform;
		collectLabel = collectLabelContainer.GetComponentInChildren<UILabel>();
		if(pType == ProductionType.DM) {
			collectLabel.color = new Color(154f/255f,53f/255f,255f/255f);
		}
		collectLabelContainer.SetActive(false);
	}
	
	private void DisplayCollectUI() {
		collectionHUD.gameObject.SetActive (true);
		switch (pType) {
		    case ProductionType.DM:
		        collectionSprite.spriteName = "darkOrb";
		        break;
            case ProductionType.Gold:
                collectionSprite.spriteName = "coin";
                break;
			default:
				collectionSprite.spriteName = "coin";
				break;
		}
	}
	
	public void CollectProduction() {
		// Collecting zero, or collecting while production is frozen, does nothing.
		if(currentProductionValue != 0 && !freezeProduction){
			if(pType == ProductionType.DM) {
				//Update HUD
				GameObject.Find ("MPEditorHUD").GetComponent<MPHUDManager>().IncreaseDMAnim(ItemManager.Instance.GetDarkMatter(), currentProductionValue + ItemManager.Instance.GetDarkMatter());
				ItemManager.Instance.AddDarkMatter(currentProductionValue);
			}else if (pType == ProductionType.Gold) {
				//Update HUD
				GameObject.Find ("MPEditorHUD").GetComponent<MPHUDManager>().IncreaseGoldAnim(ItemManager.Instance.GetGold(), currentProductionValue + ItemManager.Instance.GetGold());
				ItemManager.Instance.AddGold(currentProductionValue);
			} else if (pType == ProductionType.Both) {
				// The Both type adds the same amount to dark matter and to gold, without the HUD
				// animation.
				ItemManager.Instance.AddDarkMatter(currentProductionValue);
				ItemManager.Instance.AddGold(currentProductionValue);
			}
			
			//Animate the text off of the building
			AnimateCollectText ();
			
			//Animate particles
			if(pickupFX != null){
				pickupFX.SetActive(true);
			}
			
			if(m_CollectSound != null) {
				m_CollectSound.Play ();
			}
			
			//Reset the timer
			localTimer = DateTime.UtcNow;
			
			//Save the building
			GameObject.Find ("ServerController").GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
			
			currentProductionValue = 0;
			exactAmount = 0;
			collectionHUD.gameObject.SetActive(false);
		}
	}
	
	public void UpdateCollectionStolen(ServerController _database) {
		if(pType == ProductionType.DM){
			// Stolen amounts are subtracted through AddProduction, so the result is clamped at
			// zero.
			AddProduction (-_database.DMStolen);
		}
		if(pType == ProductionType.Gold){
			AddProduction (-_database.goldStolen);
		}
		
		localTimer = DateTime.UtcNow;
	}
	
	private void AnimateCollectText() {
		//Reinitialize values
		collectLabelContainer.SetActive (true);
		collectLabel.text = currentProductionValue.ToString();
		
		//Lerp the labelOuput up
		Transform offset = collectLabelContainer.transform.Find ("Offset");
		Sequence move = new Sequence(new SequenceParms()
	                .AutoKill(true));
		move.Append (HOTween.To(offset, 1, new TweenParms().Prop("localPosition", new Vector3(0, 5, 0), true).Ease (EaseType.EaseInQuad)));
		move.Append (HOTween.To(offset, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 5, 0), true).Ease (EaseType.EaseOutQuad)));
		
		//Make text disappear after X seconds
		Sequence disappear = new Sequence(new SequenceParms()
	                .AutoKill(true)
					.OnComplete(ResetCollectLabel));
		disappear.AppendInterval (1);
		disappear.Append (HOTween.To (collectLabel, 0.5f, "alpha", 0));
		
		move.Play();
		disappear.Play();
	}
	
	public void ResetCollectLabel() {
		collectLabel.alpha = 1;
		collectLabelContainer.transform.Find ("Offset").localPosition = new Vector3(0, 10, 0);
		collectLabelContainer.SetActive (false);
	}
	
	private void HandleClick(string name) {
		if(name == "Collect") {
			Debug.Log ("Collecting from: " + transform.name);
			CollectProduction();
		}
	}
	
	public void CalculateTimePassed() {
        
        //Grab the current UTC time and the last known timestamp and show in debug
        DateTime currentTime = DateTime.UtcNow;
		Debug.Log ("Retrieved Time: " + lastKnownTime);
		//Get the time that has passed since they exited the game, and convert it to seconds
		double timePassed = ((currentTime.Subtract (lastKnownTime)).TotalSeconds) ;
		Debug.Log ("Seconds Past: " + timePassed);
		float amountAdded = (float)timePassed * (productionRatePerHour / 3600f);
		Debug.Log ("Amount added: " + amountAdded);
		
		//Handle boosts
		double boostTimePassed = ((currentTime.Subtract (boostStartTime)).TotalHours);
		// A boost that has run past 24 hours is dropped before the offline amount is added. If it
		// has not, the whole offline gap is doubled.
		if(boostTimePassed >= 24) {
			boostified = false;
		}
		
		//Once we have the timePassed and amount to be added, add it through the same method as TrackProduction uses
		if(!boostified) {
			AddProduction(amountAdded);
		}else {
			AddProduction(amountAdded * 2f);
		}
		
		//Reset the production timer now that time has passed
		localTimer = currentTime;
	}
	
	public void AddProduction(float value) {
		//Handle the addition by checking if they'll overflow or be negative
		if((exactAmount + value) > (productionCap)){
			exactAmount = productionCap;
		}else if((exactAmount + value) < 0) {
			exactAmount = 0;
		}else{
			exactAmount += value;
		}
        // Truncates toward zero, so 12.9 becomes 12.
        currentProductionValue = (int)exactAmount;
	}
	
	public void SetLastKnownTime (DateTime lastTime) {
		Debug.Log ("Brought in: " + lastTime);
		lastKnownTime = lastTime;
	}
	
	public void SetBoostTime (DateTime boostTime) {
		boostStartTime = boostTime;
	}
	
	public DateTime GrabLatestTime() {
		Debug.Log ("Saved Time: " + localTimer);
		// Year 1 means localTimer was never set (it is still DateTime's default), so the current
		// time is used instead.
		if(localTimer.Year == 1) {
			localTimer = DateTime.UtcNow;
		}
		return localTimer;
	}
	
	public DateTime GrabLatestBoostTime() {
		return boostStartTime;
	}
}
