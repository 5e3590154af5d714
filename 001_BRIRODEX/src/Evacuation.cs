using UnityEngine;

/// <summary>
/// The mission's exit point ("Evacuation"). When the objectives are done the squad heads here and,
/// once in place, is evacuated after a few seconds (a tap on the SkipScene child ends it at once):
/// the mission is won. In a raid it shows the raid results instead.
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
			results.DisplayEndResults(stars);
		}
	}
}
