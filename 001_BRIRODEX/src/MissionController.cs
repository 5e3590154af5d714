using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Squad and mission state that every screen shares; GameManager creates it once and keeps it
/// across scene loads. Progress is saved in PlayerPrefs: "FurthestCompleted" ("chapter-mission",
/// "1-0" before the first win), and per mission "Attempts_1-3" and "Completed_1-3".
/// </summary>
public class MissionController : MonoBehaviour
{
	// Mission selected on the mission screen ("Level 1-3") and the scene squad setup loads.
	public string currentMission = string.Empty;
	public string levelToLoad = string.Empty;
	public string levelTitle = string.Empty;
	public string commLinkText = string.Empty;
	public string difficulty = string.Empty;
	public int chapterMissions;
	public int squadSize = 1;
	public int numCharsAllowed;

	public string furthestCompleted = "1-0";
	public int furthestChapter = 1;
	public int furthestMission = 0;

	public bool completedMission;
	public bool aborted;
	public bool goToMissionSelect;
	public bool chronoNotFound;
	public int collectedFacts;
	public int collectedScrolls;

	public bool m_bInit;
	public bool m_bBattleMode;
	public bool m_bTimeRaid;
	public bool isARDemo;
	public bool isReturning;

	// The squad chosen in squad setup, in slot order.
	public List<CharacterItem> characters = new List<CharacterItem>();
	public List<string> abilityNames = new List<string>();
	public List<StoreItem> abilities = new List<StoreItem>();
	public List<StoreItem> weapons = new List<StoreItem>();
	public List<StoreItem> customizables = new List<StoreItem>();
	public List<MissionItem> sideArms = new List<MissionItem>();

	// The mission HUD's ability bars, one per squad slot.
	public GameObject[] abilityHandlers = new GameObject[0];

	private string m_NextMission = string.Empty;
	private List<int> m_ChapterMissions;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		GetFurthestCompleted();
	}

	void OnLevelWasLoaded(int level)
	{
		FindAbilityHandlers();
	}

	/// <summary>
	/// The children of the HUD's "AbilityPanel" that carry a UIPanel, in slot order.
	/// </summary>
	private void FindAbilityHandlers()
	{
		List<GameObject> handlers = new List<GameObject>();
		GameObject panel = GameObject.Find("AbilityPanel");
		if (panel != null)
		{
			foreach (Transform child in panel.transform)
			{
				if (child.GetComponent<UIPanel>() != null)
				{
					handlers.Add(child.gameObject);
				}
			}
		}
		abilityHandlers = handlers.ToArray();
	}

	/// <summary>
	/// At the end of a lost mission the ability bars are switched off and forgotten.
	/// </summary>
	public void CleanAbilities()
	{
		foreach (GameObject handler in abilityHandlers)
		{
			if (handler != null && handler.GetComponent<UIPanel>() != null)
			{
				handler.GetComponent<UIPanel>().enabled = false;
			}
		}
		abilityHandlers = new GameObject[0];
	}

	public void GetFurthestCompleted()
	{
		furthestCompleted = PlayerPrefs.HasKey("FurthestCompleted") ? PlayerPrefs.GetString("FurthestCompleted") : "1-0";
		string[] parts = furthestCompleted.Split('-');
		furthestChapter = int.Parse(parts[0]);
		furthestMission = int.Parse(parts[1]);
	}

	/// <summary>
	/// Takes a "chapter-mission" key such as "2-3".
	/// </summary>
	public bool HasBeenCompleted(string mission)
	{
		if (PlayerPrefs.GetInt("Completed_" + mission) == 1)
		{
			return true;
		}
		string[] parts = mission.Split('-');
		int chapter = int.Parse(parts[0]);
		int number = int.Parse(parts[1]);
		return chapter < furthestChapter || (chapter == furthestChapter && number <= furthestMission);
	}

	/// <summary>
	/// Takes a scene name such as "Level 1-3"; true while no result was ever posted for it.
	/// </summary>
	public bool IsFirstAttempt(string level)
	{
		string key = MissionKey(level);
		return key == null || PlayerPrefs.GetInt("Attempts_" + key) == 0;
	}

	/// <summary>
	/// The mission after the furthest one completed, e.g. "Level 1-4" after "1-3", or the next
	/// chapter's first mission after a chapter's last.
	/// </summary>
	public string GetNextMission()
	{
		GetFurthestCompleted();
		int chapter = furthestChapter;
		int mission = furthestMission + 1;
		if (mission > GetChapterMissionCount(chapter) && chapter < GetChapterMissions().Count)
		{
			chapter++;
			mission = 1;
		}
		return "Level " + chapter + "-" + mission;
	}

	/// <summary>
	/// Set from the mission screen: the selected mission and the one that follows it in its chapter
	/// (empty for the chapter's last).
	/// </summary>
	public void SaveMissionInfo(string mission, string nextMission)
	{
		currentMission = mission;
		m_NextMission = nextMission;
	}

	/// <summary>
	/// Selects the current mission on the mission screen.
	/// </summary>
	public void PreLoadMission()
	{
		if (currentMission == string.Empty)
		{
			return;
		}
		foreach (Object found in FindObjectsOfType(typeof(MissionManager)))
		{
			MissionManager missionManager = (MissionManager)found;
			if (missionManager.missionsList.Count > 0)
			{
				missionManager.SelectMission("Mission_" + currentMission.Split('-')[1]);
			}
		}
	}

	/// <summary>
	/// Records a finished story mission (won, lost or aborted): counts the attempt, and on a win
	/// saves it as completed, moves the furthest completed mission forward and selects the next one.
	/// </summary>
	public void PostMissionUpdate(bool success)
	{
		completedMission = success && !aborted;
		string key = MissionKey(Application.loadedLevelName);

		if (key != null && !m_bBattleMode && !m_bTimeRaid)
		{
			PlayerPrefs.SetInt("Attempts_" + key, PlayerPrefs.GetInt("Attempts_" + key) + 1);

			if (completedMission)
			{
				PlayerPrefs.SetInt("Completed_" + key, 1);

				string[] parts = key.Split('-');
				int chapter = int.Parse(parts[0]);
				int mission = int.Parse(parts[1]);
				if (chapter > furthestChapter || (chapter == furthestChapter && mission > furthestMission))
				{
					PlayerPrefs.SetString("FurthestCompleted", key);
				}
				// The finale opens the end-of-game popup on the chapter screen.
				if (Application.loadedLevelName == "Level 3-7")
				{
					PlayerPrefs.SetInt("GameEnded", 1);
				}
				if (m_NextMission != string.Empty)
				{
					currentMission = m_NextMission;
					m_NextMission = string.Empty;
				}
			}
			PlayerPrefs.Save();
			GetFurthestCompleted();
		}

		aborted = false;
		collectedFacts = 0;
		collectedScrolls = 0;
	}

	/// <summary>
	/// Ranked skill earned in the story: one orb per mission completed up to the furthest one.
	/// </summary>
	public int CalculateVictoryOrbs()
	{
		GetFurthestCompleted();
		int orbs = furthestMission;
		for (int chapter = 1; chapter < furthestChapter; chapter++)
		{
			orbs += GetChapterMissionCount(chapter);
		}
		return orbs;
	}

	/// <summary>
	/// "Level 1-3" gives "1-3"; null for scenes that are not story missions.
	/// </summary>
	private string MissionKey(string level)
	{
		string[] words = level.Split(' ');
		if (words.Length != 2 || words[0] != "Level" || words[1].Split('-').Length != 2)
		{
			return null;
		}
		return words[1];
	}

	private int GetChapterMissionCount(int chapter)
	{
		List<int> counts = GetChapterMissions();
		if (chapter < 1 || chapter > counts.Count)
		{
			return 0;
		}
		return counts[chapter - 1];
	}

	/// <summary>
	/// Mission count of each chapter, read once from itemXML/missionInfo.
	/// </summary>
	private List<int> GetChapterMissions()
	{
		if (m_ChapterMissions == null)
		{
			m_ChapterMissions = new List<int>();
			TextAsset textXml = (TextAsset)Resources.Load("itemXML/missionInfo", typeof(TextAsset));
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(textXml.text);
			foreach (XmlNode chapterNode in xmlDoc.GetElementsByTagName("chapter"))
			{
				m_ChapterMissions.Add(chapterNode.SelectNodes("mission").Count);
			}
		}
		return m_ChapterMissions;
	}
}
