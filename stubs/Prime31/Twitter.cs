// Stand-in for Prime31's Twitter Android plugin (TwitterAndroid, TwitterManager): no user is logged in unless a test logs one in; nothing is sent.
using System;
using System.Collections.Generic;

/// <summary>Login and status updates. The login dialog waits for a user; only a test's SignInUser logs one in.</summary>
public static class TwitterAndroid
{
	private static string s_User;
	private static bool s_LoginWaiting;
	/// <summary>Status updates posted.</summary>
	public static readonly List<string> Posts = new List<string>();

	/// <summary>For tests: the user logs in (completing a login dialog that waits).</summary>
	public static void SignInUser(string userName)
	{
		s_User = userName;
		if (s_LoginWaiting)
		{
			s_LoginWaiting = false;
			TwitterManager.Raise(TwitterManager.Event.Login, userName);
		}
	}

	/// <summary>For tests: back to no user, nothing recorded.</summary>
	public static void SignOutUser()
	{
		s_User = null;
		s_LoginWaiting = false;
		Posts.Clear();
	}

	public static void init(string consumerKey, string consumerSecret)
	{
	}

	public static bool isLoggedIn()
	{
		return s_User != null;
	}

	public static void showLoginDialog()
	{
		if (s_User != null)
		{
			TwitterManager.Raise(TwitterManager.Event.Login, s_User);
		}
		else
		{
			s_LoginWaiting = true;
		}
	}

	/// <summary>Posts for a logged-in user (request finished), else the request fails.</summary>
	public static void postStatusUpdate(string status)
	{
		if (s_User == null)
		{
			TwitterManager.Raise(TwitterManager.Event.Fail, "Not logged in");
			return;
		}
		Posts.Add(status);
		TwitterManager.Raise(TwitterManager.Event.Finish, status);
	}
}

/// <summary>The plugin's events.</summary>
public static class TwitterManager
{
	internal enum Event { Login, Finish, Fail }

	public static event Action<string> loginSucceededEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<object> requestDidFailEvent;

	internal static void Raise(Event e, string value)
	{
		if (e == Event.Login && loginSucceededEvent != null)
		{
			loginSucceededEvent(value);
		}
		else if (e == Event.Finish && requestDidFinishEvent != null)
		{
			requestDidFinishEvent(value);
		}
		else if (e == Event.Fail && requestDidFailEvent != null)
		{
			requestDidFailEvent(value);
		}
	}
}
