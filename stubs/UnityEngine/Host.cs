// Stand-in for the Unity player's own part (not a Unity API; the game never calls it): the tests and the start drive the frame loop, input, prefabs and scenes through it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>What the Unity player does around the game: frames, input, scenes, prefabs.</summary>
	public static class Host
	{
		/// <summary>Every line written by Debug.Log*, in order.</summary>
		public static readonly List<string> Logs = new List<string>();

		/// <summary>Every Debug.LogError message, including exceptions thrown by messages, coroutines and invokes.</summary>
		public static readonly List<string> Errors = new List<string>();

		/// <summary>When true, Debug.Log* does not write to the console (the lines are still kept).</summary>
		public static bool Quiet;

		/// <summary>When true, WWW requests succeed with an empty answer; when false (the default) they fail with an error.</summary>
		public static bool Online;

		/// <summary>Screen size in pixels, for Camera projections and the mouse (default 960x640).</summary>
		public static int ScreenWidth = 960;
		public static int ScreenHeight = 640;

		/// <summary>The last URL given to Application.OpenURL (null if none).</summary>
		public static string LastOpenedURL { get { return Application.s_LastURL; } }

		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }

		/// <summary>The level asked for by Application.LoadLevel/LoadLevelAsync and not loaded yet (null if none).</summary>
		public static string PendingLevel { get { return Application.s_PendingLevel ?? (Application.s_AsyncOperation != null ? Application.s_AsyncLevel : null); } }

		/// <summary>Folder of Application.persistentDataPath (PlayerPrefs.txt is kept there); default a folder under the temp path for this process.</summary>
		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				Application.s_PersistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		/// <summary>Destroys every scene object and asset at once (no messages), clears PlayerPrefs (memory and file), input, time, the level name, prefabs, scenes, logs, the last URL, Online and the screen size.</summary>
		public static void Reset()
		{
			Engine.Clear();
			Resources.Clear();
			PlayerPrefs.Clear();
			Input.Reset();
			Time.Reset();
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = 0;
			Application.s_PendingLevel = null;
			Application.s_AsyncOperation = null;
			Application.s_AsyncLevel = null;
			Application.s_LastURL = null;
			Application.s_QuitRequested = false;
			Application.s_Scenes.Clear();
			Application.s_SceneOrder.Clear();
			TouchScreenKeyboard.s_Current = null;
			Logs.Clear();
			Errors.Clear();
			Online = false;
			ScreenWidth = 960;
			ScreenHeight = 640;
		}

		/// <summary>Runs frames: Start for new components, FixedUpdate, Update, invokes, coroutines, LateUpdate, then the end of frame (WaitForEndOfFrame, Destroy, LoadLevel).</summary>
		public static void Step(int frames = 1, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < frames; i++)
				Engine.Frame(deltaTime);
		}

		/// <summary>A new asset GameObject (like a prefab): not in the scene, never updated, not found by Find; components added to it get no messages.</summary>
		public static GameObject CreatePrefab(string name)
		{
			bool was = Engine.s_MakingAssets;
			Engine.s_MakingAssets = true;
			try
			{
				return new GameObject(name);
			}
			finally
			{
				Engine.s_MakingAssets = was;
			}
		}

		/// <summary>Makes prefab (and its children) an asset answered by Resources.Load(resourcePath). Build it with CreatePrefab (children too, or parented under it) to keep its components from getting Awake.</summary>
		public static void SetPrefab(string resourcePath, GameObject prefab)
		{
			MakeAsset(prefab);
			Resources.s_Prefabs[resourcePath] = prefab;
		}

		static void MakeAsset(GameObject go)
		{
			if (go.m_Transform.m_Parent != null && !go.m_Transform.m_Parent.m_GameObject.m_IsAsset)
				go.m_Transform.SetParent(null, true);
			Engine.MarkAsset(go);
			Engine.RefreshLive(go);
		}

		/// <summary>Unity's layer collision matrix (project settings): colliders on the two layers send each other no trigger messages.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			Triggers.s_Ignored.Add(layer1 < layer2 ? (layer1, layer2) : (layer2, layer1));
		}

		/// <summary>What Application.LoadLevel(name)/LoadLevelAsync(name) creates after the old scene is cleared.</summary>
		public static void SetScene(string name, Action build)
		{
			if (!Application.s_SceneOrder.Contains(name))
				Application.s_SceneOrder.Add(name);
			Application.s_Scenes[name] = build;
		}

		/// <summary>Starts a scene as Unity does at launch: clears the scene (keeping DontDestroyOnLoad objects), sets loadedLevelName, runs its builder.</summary>
		public static void LoadScene(string name)
		{
			Application.LoadNow(name, false);
		}

		/// <summary>Sets a camera's projection: orthographic with that half height, or perspective with that vertical field of view (degrees). The default is perspective, 60 degrees.</summary>
		public static void SetProjection(Camera camera, bool orthographic, float sizeOrFieldOfView)
		{
			camera.m_Orthographic = orthographic;
			if (orthographic)
				camera.m_OrthographicSize = sizeOrFieldOfView;
			else
				camera.m_FieldOfView = sizeOrFieldOfView;
		}

		/// <summary>Mouse position in pixels (origin bottom left) and button 0; GetMouseButtonDown/Up follow from the change on the next frame.</summary>
		public static void SetMouse(Vector3 position, bool button0Held)
		{
			Input.s_MousePosition = position;
			Input.s_Held[0] = button0Held;
		}

		/// <summary>The key is down during the next frame (GetKeyDown true).</summary>
		public static void PressKey(KeyCode key)
		{
			Input.s_Queued.Add(key);
		}

		/// <summary>Closes the open TouchScreenKeyboard with that text (done), or cancels it (wasCanceled).</summary>
		public static void FinishKeyboard(string text, bool canceled)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.s_Current;
			if (k == null)
				return;
			k.m_Text = text ?? "";
			k.m_Done = !canceled;
			k.m_WasCanceled = canceled;
			k.m_Active = false;
		}

		/// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
		public static void SendApplicationPause(bool paused)
		{
			Engine.SendToAll("OnApplicationPause", paused, true);
		}
	}
}
