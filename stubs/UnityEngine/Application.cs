// Stand-in for Unity's UnityEngine.Application and Time (the engine is not rebuilt here): level loading on the frame loop, clocks advanced by Host.Step.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Level loading and the clocks move only on frames driven from outside this class: EndOfFrame
	/// applies a pending or async load, and BeginFrame advances the clocks by the step it is given,
	/// so realtimeSinceStartup here is not wall time as it is in Unity.
	/// </summary>
	public sealed class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel;
		internal static string s_PendingLevel;
		internal static string s_AsyncLevel;
		internal static AsyncOperation s_AsyncOperation;
		internal static string s_LastURL;
		internal static bool s_QuitRequested;
		internal static string s_PersistentDataPath;
		internal static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static List<string> s_SceneOrder = new List<string>();

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		internal static string persistentDataPath
		{
			get
			{
				// Unlike Unity's fixed per-application folder, this path is a temp folder per
				// process, created on each read.
				if (s_PersistentDataPath == null)
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn-" + Environment.ProcessId);
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
		}

		/// <summary>Loads the level at the end of the current frame.</summary>
		public static void LoadLevel(string name)
		{
			s_PendingLevel = name;
		}

		/// <summary>The level loads over a few frames (progress rising), then isDone is true.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			s_AsyncLevel = name;
			s_AsyncOperation = new AsyncOperation();
			return s_AsyncOperation;
		}

		public static void OpenURL(string url)
		{
			// Unity opens the URL; this stub only records it.
			s_LastURL = url;
		}

		public static void Quit()
		{
			s_QuitRequested = true;
		}

		internal static void EndOfFrame()
		{
			if (s_AsyncOperation != null)
			{
				AsyncOperation op = s_AsyncOperation;
				if (op.m_Progress < 0.89f)
					op.m_Progress += 0.3f;
				else
				{
					s_AsyncOperation = null;
					LoadNow(s_AsyncLevel, true);
					op.m_Progress = 1f;
					op.m_IsDone = true;
				}
			}
			if (s_PendingLevel != null)
			{
				string name = s_PendingLevel;
				s_PendingLevel = null;
				LoadNow(name, true);
			}
		}

		/// <summary>Destroys the scene objects not kept with DontDestroyOnLoad, then builds the named scene.</summary>
		internal static void LoadNow(string name, bool notify)
		{
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (!go.m_Destroyed && !go.m_IsAsset && go.m_Transform.m_Parent == null && !go.m_DontDestroy)
					Engine.DestroyNow(go);
			}
			s_LoadedLevelName = name;
			s_LoadedLevel = s_SceneOrder.IndexOf(name);
			Action build;
			if (s_Scenes.TryGetValue(name, out build))
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
			if (notify)
				Engine.SendToAll("OnLevelWasLoaded", s_LoadedLevel, true);
		}
	}

	public sealed class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_TimeScale = 1f;
		internal static float s_RealTime;
		internal static int s_FrameCount;

		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get { return s_Time; } }

		/// <summary>The frame's length times timeScale (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime { get { return Engine.s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static float realtimeSinceStartup { get { return s_RealTime; } }
		internal static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		internal static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame(float dt)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			s_RealTime += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_UnscaledDeltaTime = s_RealTime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
		}
	}
}
