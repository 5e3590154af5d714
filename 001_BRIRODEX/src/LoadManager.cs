using UnityEngine;

/// <summary>
/// Scene changes go through here: the music fades out, the loading scene ("LoadingScene") opens
/// and its LevelLoader loads ScenetoLoad asynchronously with a progress label.
/// </summary>
public class LoadManager
{
	private static LoadManager m_Instance;

	private const string LoadingScene = "LoadingScene";

	private string m_ScenetoLoad = string.Empty;

	public static LoadManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new LoadManager();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The scene the loading screen is to load next.
	/// </summary>
	public string ScenetoLoad
	{
		get { return m_ScenetoLoad; }
	}

	/// <summary>
	/// With showLoading the loading screen is shown while the scene loads; otherwise the scene is
	/// loaded straight after the music fades.
	/// </summary>
	public void LoadScene(string scene, bool showLoading)
	{
		m_ScenetoLoad = scene;

		GameObject music = GameObject.FindGameObjectWithTag("Music");
		if (music != null && music.GetComponent<MusicManager>() != null)
		{
			// MusicManager fades out, passes through the blank scenes and opens the loading scene.
			music.GetComponent<MusicManager>().FadeOutLoadLevel(showLoading, scene);
		}
		else if (showLoading)
		{
			Application.LoadLevel(LoadingScene);
		}
		else
		{
			Application.LoadLevel(scene);
		}
	}

	/// <summary>
	/// The player's own base in the multiplayer editor.
	/// </summary>
	public void LoadSceneAndMPEditor()
	{
		// Once a base has been saved (MPManager sets MPFirstStart), it is loaded from the server
		// while the loading screen runs, for MPManager to spawn.
		GameObject server = GameObject.Find("ServerController");
		if (server != null && PlayerPrefs.GetInt("MPFirstStart") == 1)
		{
			server.GetComponent<ServerController>().RetrieveActorsAndBuildings(SystemInfo.deviceUniqueIdentifier);
		}
		LoadScene("MP Editor", true);
	}

	/// <summary>
	/// The raid level against the opponent ServerController found.
	/// </summary>
	public void LoadSceneAndMPLevel()
	{
		LoadScene("MP Level 1", true);
	}

	/// <summary>
	/// Called by the loading screen just before the async load: keeps the loading UI up until the
	/// new scene arrives (it then removes itself). MusicManager has already unloaded the old scene's
	/// assets on the way to the loading screen.
	/// </summary>
	public void Cleanup()
	{
		foreach (Object found in Object.FindObjectsOfType(typeof(LoadingUIManager)))
		{
			LoadingUIManager ui = (LoadingUIManager)found;
			ui.m_bMarkForDeletion = true;
			Object.DontDestroyOnLoad(ui.gameObject);
		}
	}
}
