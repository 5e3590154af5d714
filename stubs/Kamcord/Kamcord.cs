// Stand-in for the Kamcord video-recording plugin: keeps the recording state; nothing is captured or uploaded.
using System.Collections.Generic;

/// <summary>Gameplay video recorder: recording on/off, the videos recorded, the share view shown.</summary>
public static class Kamcord
{
	private static bool s_Recording;
	/// <summary>Videos finished by StopRecording.</summary>
	public static int VideosRecorded;
	/// <summary>Times the share view was shown.</summary>
	public static int ViewsShown;
	/// <summary>Settings given by the game (name to value).</summary>
	public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

	public static bool IsEnabled()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return s_Recording;
	}

	public static void StartRecording()
	{
		s_Recording = true;
	}

	public static void StopRecording()
	{
		if (s_Recording)
		{
			s_Recording = false;
			VideosRecorded++;
		}
	}

	public static void ShowView()
	{
		ViewsShown++;
	}

	public static void SetFacebookAppID(string appId)
	{
		Settings["FacebookAppID"] = appId;
	}

	public static void SetFacebookSettings(string title, string caption, string description)
	{
		Settings["FacebookTitle"] = title;
		Settings["FacebookCaption"] = caption;
		Settings["FacebookDescription"] = description;
	}

	public static void SetYouTubeSettings(string description, string tags)
	{
		Settings["YouTubeDescription"] = description;
		Settings["YouTubeTags"] = tags;
	}

	/// <summary>Back to the starting state (for tests).</summary>
	public static void Reset()
	{
		s_Recording = false;
		VideosRecorded = 0;
		ViewsShown = 0;
		Settings.Clear();
	}
}
