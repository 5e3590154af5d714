using System.Collections;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The mission's exit point ("Evacuation"). When the objectives are done the squad heads here and,
/// once in place, is evacuated after a few seconds (a tap on the SkipScene child ends it at once):
/// the mission is won. In a raid it settles the raid and shows the results instead.
/// </summary>
public class Evacuation : MonoBehaviour
{
	private const float InPlaceDistance = 5f;
	private const float EvacuationTime = 4f;

	private bool m_bActive;
	private bool m_bInPlace;
	private bool m_bSkipEnd;
	private bool m_bFinished;
	private float m_fTimer;
	private CombatManager m_Combat;
	private int m_GoldAtStake;
	private int m_DMAtStake;

	/// <summary>
	/// In a raid, the loot at stake is read once the raid HUD has worked it out (its Start).
	/// </summary>
	IEnumerator Start()
	{
		yield return null;
		GameObject raidHud = GameObject.Find("MPRaid");
		if (raidHud != null)
		{
			m_GoldAtStake = raidHud.GetComponent<MPRaidHUDManager>().GoldCurrencyChange;
			m_DMAtStake = raidHud.GetComponent<MPRaidHUDManager>().DMCurrencyChange;
		}
	}

	/// <summary>
	/// Sent every frame by ObjectiveManager once the mission's objectives are done.
	/// </summary>
	void ActivateEvacuation()
	{
		if (m_bActive)
		{
			return;
		}
		m_bActive = true;
		m_Combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		m_Combat.GoToObject(gameObject);
	}

	void Update()
	{
		if (!m_bActive || m_bFinished)
		{
			return;
		}
		if (!m_bInPlace)
		{
			GameObject leader = m_Combat.getNextPlayer();
			m_bInPlace = leader != null && Vector3.Distance(leader.transform.position, transform.position) <= InPlaceDistance;
			return;
		}
		m_fTimer += Time.deltaTime;
		if (m_fTimer >= EvacuationTime || m_bSkipEnd)
		{
			MissionSuccess();
		}
	}

	public bool GetInPlace()
	{
		return m_bInPlace;
	}

	public void SetSkipEnd(bool skip)
	{
		m_bSkipEnd = skip;
	}

	private void MissionSuccess()
	{
		m_bFinished = true;
		m_Combat.missionSuccess = true;
		m_Combat.ToggleEnemies(false);
		GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>().completedMission = true;

		// Only the objective popout stays up to show the result and lead to the results panel.
		GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");
		for (int i = 0; i < hudCamera.transform.childCount; i++)
		{
			if (hudCamera.transform.GetChild(i).name != "ObjectivePopout")
			{
				hudCamera.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		GameObject.Find("ObjectivePopout").SendMessage("DisplayMissionComplete", true);
	}

	/// <summary>
	/// Raid won with this many stars (sent every frame by ObjectiveManager, once by TimerObj).
	/// </summary>
	void ActivateMPSuccess(int stars)
	{
		ShowRaidResults(stars);
	}

	void ActivateMPFail()
	{
		ShowRaidResults(0);
	}

	private void ShowRaidResults(int stars)
	{
		if (m_bFinished)
		{
			return;
		}
		m_bFinished = true;
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);

		GameObject panel = Instantiate(Resources.Load("HUD/PostMPPanel")) as GameObject;
		panel.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		PostMPPanelManager results = panel.GetComponent<PostMPPanelManager>();
		if (results != null)
		{
			SettleRaid(stars, results);
			results.DisplayEndResults(stars);
		}
	}

	/// <summary>
	/// The raider gets the loot taken (what was at stake less what the raid HUD has left) and the trophy change;
	/// on the server the raider's row keeps the trophies and XP and the raided player's row the loss (GoldCurrencyLost,
	/// DMCurrencyLost, only from their collectors' share), and a "Raids" row tells them who raided.
	/// </summary>
	private void SettleRaid(int stars, PostMPPanelManager results)
	{
		ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
		MPRaidHUDManager raid = GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>();
		bool won = stars > 0;
		int gold = System.Math.Max(0, m_GoldAtStake - raid.GoldCurrencyChange);
		int dm = System.Math.Max(0, m_DMAtStake - raid.DMCurrencyChange);
		int trophies = server.GetTrophyChange(server.rankedSkill, server.RaidingSkill, won);
		int goldLost = System.Math.Min(gold, server.GoldCanWin);
		int dmLost = System.Math.Min(dm, server.DMCanWin);
		ItemManager.Instance.AddGold(gold);
		ItemManager.Instance.AddDarkMatter(dm);
		results.SetLootValues(gold, m_GoldAtStake, dm, m_DMAtStake, trophies);
		results.SetLootRemainingValues(raid.GoldCurrencyChange, raid.DMCurrencyChange);
		if (server.m_Client == null)
		{
			return;
		}
		server.SavePlayerInfo();
		BigDB db = server.m_Client.BigDB;
		db.Load("PlayerLevel", server.m_Client.ConnectUserId, delegate(DatabaseObject row)
		{
			row.Set("RankedSkill", row.GetInt("RankedSkill") + trophies);
			row.Set("RaidingVictory", row.GetInt("RaidingVictory") + (won ? 1 : 0));
			row.Save();
		});
		db.Load("PlayerLevel", server.RaidingKey, delegate(DatabaseObject row)
		{
			row.Set("GoldCurrencyLost", row.GetInt("GoldCurrencyLost") + goldLost);
			row.Set("DMCurrencyLost", row.GetInt("DMCurrencyLost") + dmLost);
			row.Set("DefenseVictory", row.GetInt("DefenseVictory") + (won ? 0 : 1));
			row.Save();
		});
		DatabaseObject record = new DatabaseObject();
		record.Set("SystemKey", server.RaidingKey);
		record.Set("RaiderKey", server.m_Client.ConnectUserId);
		record.Set("RaiderName", server.userName);
		record.Set("RaiderLevel", GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().PlayerLevel);
		record.Set("RaiderWon", won);
		record.Set("Performance", stars);
		record.Set("GoldCurrencyChange", goldLost);
		record.Set("DMCurrencyChange", dmLost);
		record.Set("RaidTime", System.DateTime.UtcNow.ToString("o"));
		db.CreateObject("Raids", null, record, delegate(DatabaseObject saved) { });
	}
}
