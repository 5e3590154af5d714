using UnityEngine;
using System;

/// <summary>
/// Construction timer of a multiplayer base building. A newly placed building is built for
/// TimeToBuild minutes (the time keeps running while the game is closed, from the stamp saved with
/// the base) and shows its build bar meanwhile; time gems can finish it at once. Until it is
/// built it neither upgrades nor produces, and in a raid it cannot be attacked.
/// </summary>
public class BuildingProduction : MonoBehaviour
{
	/// <summary>
	/// Build time in minutes.
	/// </summary>
	public float TimeToBuild = 1.0f;
	public int CostToBuild;
	public UpgradeStatCollection.CurrencyCost cCostType = UpgradeStatCollection.CurrencyCost.Gold;
	/// <summary>
	/// Seconds of building done so far.
	/// </summary>
	public float localTimer;

	private bool building;
	private bool loaded;
	private DateTime lastKnownTime;
	private UpgradeStatCollection upgradeStats;

	/// <summary>
	/// Time gems to finish now: one per minute left, rounded up, at least one.
	/// </summary>
	public int CostToFinish
	{
		get
		{
			int cost = Mathf.CeilToInt(TimeToBuild - localTimer / 60f);
			return cost < 1 ? 1 : cost;
		}
	}

	void Start()
	{
		upgradeStats = GetComponent<UpgradeStatCollection>();
	}

	/// <summary>
	/// 1 while under construction, otherwise 0, as the saved base stores it.
	/// </summary>
	public int IsBuilding()
	{
		return building ? 1 : 0;
	}

	/// <summary>
	/// Restores the saved state: 1 means the building was still under construction.
	/// </summary>
	public void StartBuilding(int state)
	{
		building = state == 1;
		if(building)
			ShowConstruction();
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

	/// <summary>
	/// Starts construction of a building just bought and placed, and saves the base.
	/// </summary>
	public void Build()
	{
		if(building)
			return;
		building = true;
		localTimer = 0;
		lastKnownTime = DateTime.UtcNow;
		ShowConstruction();
		SaveBase();
	}

	/// <summary>
	/// Finishes the construction at once (paid with time gems by the caller).
	/// </summary>
	public void AutoCompleteBuild()
	{
		if(building)
			FinishBuild();
	}

	private void ShowConstruction()
	{
		if(upgradeStats == null)
			upgradeStats = GetComponent<UpgradeStatCollection>();
		if(upgradeStats != null && upgradeStats.MeshRend != null)
			upgradeStats.SetMeshesForUpgrading();
	}

	private void FinishBuild()
	{
		building = false;
		localTimer = 0;
		lastKnownTime = DateTime.UtcNow;
		if(upgradeStats != null && upgradeStats.MeshRend != null)
			upgradeStats.RemoveUpgradeMeshes();
		SaveBase();
		if(MPEController.instance != null && MPEController.instance.selectUI != null && MPEController.instance.selectUI.gameObject.activeSelf)
			MPEController.instance.selectUI.UpdateButtonOptions();
	}

	private void SaveBase()
	{
		if(Application.loadedLevelName != "MP Editor")
			return;
		GameObject server = GameObject.Find("ServerController");
		if(server != null)
			server.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
	}

	/// <summary>
	/// Counts the build time in the base editor; the first frame after a load adds the minutes
	/// that passed since the saved stamp.
	/// </summary>
	void Update()
	{
		if(!building || Application.loadedLevelName != "MP Editor")
			return;
		if(loaded)
		{
			localTimer += (float)DateTime.UtcNow.Subtract(lastKnownTime).TotalMinutes * 60f;
			loaded = false;
		}
		localTimer += Time.deltaTime;
		if(localTimer >= TimeToBuild * 60)
		{
			FinishBuild();
			return;
		}
		if(upgradeStats != null)
			upgradeStats.DisplayUpgradeBar();
	}
}
