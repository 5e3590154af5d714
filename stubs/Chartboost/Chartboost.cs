// Stand-in for the Chartboost Android ads plugin (ChartboostAndroid, ChartboostAndroidManager, CBLocation): no ad is ever cached or shown.
using System;

/// <summary>A named place in the game where an ad may be shown.</summary>
public class CBLocation
{
	public static readonly CBLocation Startup = new CBLocation("Startup");
	public static readonly CBLocation CBLocationHomeScreen = new CBLocation("Home Screen");

	private readonly string m_Name;

	private CBLocation(string name)
	{
		m_Name = name;
	}

	public override string ToString()
	{
		return m_Name;
	}
}

/// <summary>Ad requests: no ad is cached, so every interstitial request fails at once.</summary>
public static class ChartboostAndroid
{
	public static void showInterstitial(CBLocation location)
	{
		ChartboostAndroidManager.RaiseFailToCache(location);
	}
}

/// <summary>The plugin's events.</summary>
public static class ChartboostAndroidManager
{
	public static event Action<CBLocation> didFailToCacheInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;

	internal static void RaiseFailToCache(CBLocation location)
	{
		if (didFailToCacheInterstitialEvent != null)
		{
			didFailToCacheInterstitialEvent(location);
		}
	}
}
