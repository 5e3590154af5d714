using UnityEngine;

/// <summary>
/// Game-wide singleton, created on first use: owns the MissionController object that every screen
/// shares (kept across scene loads), the first-run tutorial object and the mission timer.
/// </summary>
public class GameManager
{
	private static GameManager m_Instance;

	public GameObject m_MissionController;
	public GameObject m_TutorialManager;
	public bool m_isMultiplayer = false;

	private float m_fStartTime;

	public static GameManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new GameManager();
			}
			// Recreated if a scene reset destroyed it.
			if (m_Instance.m_MissionController == null)
			{
				m_Instance.CreateMissionController();
			}
			return m_Instance;
		}
	}

	private GameManager()
	{
		m_fStartTime = Time.time;
	}

	/// <summary>
	/// Screens find it by name "MissionController" and by tag "MissionController".
	/// </summary>
	private void CreateMissionController()
	{
		m_MissionController = GameObject.Find("MissionController");
		if (m_MissionController == null)
		{
			m_MissionController = new GameObject("MissionController");
			m_MissionController.tag = "MissionController";
			m_MissionController.AddComponent<MissionController>();
		}
		// Drops store purchases, the magnet and the Astral Giant as pickups.
		if (m_MissionController.GetComponent<PickupSpawner>() == null)
		{
			m_MissionController.AddComponent<PickupSpawner>();
		}
		Object.DontDestroyOnLoad(m_MissionController);
	}

	/// <summary>
	/// The mission clock starts when combat begins (or when the battle popup closes).
	/// </summary>
	public void StartTimer()
	{
		m_fStartTime = Time.time;
	}

	/// <summary>
	/// Whole seconds since StartTimer.
	/// </summary>
	public int EndTimer()
	{
		return (int)(Time.time - m_fStartTime);
	}

	/// <summary>
	/// The tutorial object (tag "Tutorial") keeps itself alive across scenes; it is switched off for
	/// multiplayer and challenge play and back on for the story.
	/// </summary>
	public void ToggleTutorial(bool on)
	{
		if (m_TutorialManager == null)
		{
			m_TutorialManager = GameObject.FindGameObjectWithTag("Tutorial");
		}
		if (m_TutorialManager != null)
		{
			m_TutorialManager.SetActive(on);
		}
	}

	/// <summary>
	/// Called by the tutorial when it ends or is found complete; it destroys its own objects.
	/// </summary>
	public void CleanupTutorial()
	{
		m_TutorialManager = null;
	}

	/// <summary>
	/// 960x640 screen, either orientation.
	/// </summary>
	public static bool OniPhone4()
	{
		return IsScreen(960, 640);
	}

	/// <summary>
	/// 1136x640 screen, either orientation.
	/// </summary>
	public static bool OniPhone5()
	{
		return IsScreen(1136, 640);
	}

	private static bool IsScreen(int longSide, int shortSide)
	{
		return System.Math.Max(Screen.width, Screen.height) == longSide && System.Math.Min(Screen.width, Screen.height) == shortSide;
	}
}
