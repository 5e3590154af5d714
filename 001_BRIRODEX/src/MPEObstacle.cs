/*
 * Runs a timed removal of an obstacle, but only in the "MP Editor" scene; elsewhere Update does
 * nothing and no progress panel is created. Remove starts the timer and stamps lastKnownTime. Each
 * frame adds deltaTime and draws the progress bar. Reaching removeTime awards XP, may award time
 * gems, has the controller destroy the obstacle and saves online status. When IsLoaded(true) is
 * called while removing, the next Update runs CalculateTimePassed once to count wall-clock time
 * since lastKnownTime, which may finish the removal at once.
 */
using System;
using UnityEngine;

public class MPEObstacle : MPEObject
{
	public int removeTime;
	public int removeCost;
	public UpgradeStatCollection.CurrencyCost currencyType;
	public int experienceAwarded;
	public int timeGemsAwarded;
	/// <summary>
	/// The chance, from 0 to 1, that a removal completed in CalculateTimePassed awards time gems.
	/// </summary>
	public float timeGemAwardChance = 0.48f;
	public float localTimer;

	private bool removing;
	private float activeTimer;

	private DateTime lastKnownTime;
	
	private bool finishedRemoving;
	private bool inEditor;
	
	private bool loaded;

	private bool hasAwarded;
	
	private UIFilledSprite upgradeBar;
	private UILabel upgradeLabel;
	private GameObject upgradeInfoContainer;
	
	// Use this for initialization
	void Start ()
	{
		if (Application.loadedLevelName == "MP Editor")
		{
			inEditor = true;
		}
		
		SpawnNamePanel();
		if (inEditor)
		{
			upgradeInfoContainer = Instantiate(Resources.Load("HUD/UpgradePanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
			upgradeInfoContainer.transform.parent = transform;
			upgradeBar = upgradeInfoContainer.GetComponentInChildren<UIFilledSprite>();
			upgradeLabel = upgradeInfoContainer.GetComponentInChildren<UILabel>();
			upgradeInfoContainer.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (inEditor)
		{
			// loaded is cleared right away so the catch-up runs only once per load.
			if (loaded && removing)
			{
				CalculateTimePassed();
				loaded = false;
			}
			
			if (removing)
			{
				localTimer += Time.deltaTime;
				
				DisplayRemoveBar();
				// removeTime is in seconds here, as in CalculateTimePassed.
				if (localTimer >= removeTime)
				{
					Debug.Log("Setting removing to false");
					localTimer = 0;
					removing = false;
					finishedRemoving = true;
					
					// Range(0, 3) gives 0, 1 or 2, so time gems come with a one-in-three chance on
					// this path.
					int randNum = UnityEngine.Random.Range(0, 3);
					if (!hasAwarded)
					{
						Debug.Log("RandNum is: " + randNum);
						
						if (randNum == 2)
						{
							ItemManager.Instance.AddTimeGems(timeGemsAwarded);
							GameObject.Find("MPEditorUI(Clone)").BroadcastMessage("UpdateCurrency");
						}
						
						GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(experienceAwarded);
						MPEController.instance.DestroyObstacle(this);
						GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
					}
				}
			}
			
			if (finishedRemoving)
			{
				finishedRemoving = false;
			}
		}
	}
	
	/// <summary>
	/// Returns 1 while removing and 0 otherwise, as an int.
	/// </summary>
	public int IsRemoving()
	{
		if (removing)
		{
			return 1;
		}
		return 0;
	}
	
	public void IsLoaded(bool state)
	{
		loaded = state;
	}
	
	public DateTime GrabLatestTime()
	{
		return lastKnownTime;
	}
	
	public void SetLastKnownTime(DateTime lastTime)
	{
		lastKnownTime = lastTime;
	}
	
	public void CalculateTimePassed()
	{
		DateTime currentTime = DateTime.UtcNow;
		// Minutes times 60 gives seconds, matching removeTime and localTimer. With removeTime 300,
		// 4 minutes elapsed and localTimer 10: 250 is not above 300, so localTimer becomes 250.
		double currentTotalMinutes = currentTime.Subtract(lastKnownTime).TotalMinutes;
		Debug.Log(currentTotalMinutes * 60 + " | " + (removeTime * 60));
		
		if ((currentTotalMinutes * 60 + localTimer) > removeTime)
		{
			localTimer = 0;
			removing = false;
			finishedRemoving = true;
			GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(experienceAwarded);
			MPEController.instance.DestroyObstacle(this);
			
			float randNum = UnityEngine.Random.Range(0f, 1f);
			Debug.Log("RandNum is: " + randNum);
			if (randNum <= timeGemAwardChance)
			{
			
			ItemManager.Instance.AddTimeGems(timeGemsAwarded);
			}
		}
		else
		{
			localTimer += (float)currentTotalMinutes * 60;
		}
		GameObject.Find("ServerController").GetComponent<ServerController>().SaveOnlineStatus(true);
	}
	
	public void Remove()
	{
		removing = true;
		lastKnownTime = DateTime.UtcNow;
	}

	/// <summary>
	/// With removeTime 30 and localTimer 12.4 the label reads "18s" (ceiling of 17.6) and the fill
	/// is about 0.41.
	/// </summary>
	public void DisplayRemoveBar()
	{
		upgradeInfoContainer.SetActive(true);
		string tempString = string.Empty + Mathf.CeilToInt(removeTime - localTimer) + "s";
		upgradeLabel.text = tempString;
		upgradeBar.fillAmount = (localTimer / removeTime);
		
		upgradeInfoContainer.transform.parent = transform;
	}

	public void CancelRemoval()
	{
		if (removing)
		{
			removing = false;
			finishedRemoving = false;
			localTimer = 0;
			
			upgradeInfoContainer.SetActive(false);
		}
	}
}
