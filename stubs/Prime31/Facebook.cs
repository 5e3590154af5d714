// Stand-in for Prime31's Facebook Android plugin (FacebookAndroid, Facebook, FacebookManager, ...): no user is signed in unless a test signs one in; nothing is sent.
using System;
using System.Collections.Generic;

/// <summary>How the login dialog may use the Facebook app.</summary>
public enum FacebookSessionLoginBehavior
{
	FBSessionLoginBehaviorSSOWithNoFallback,
	SUPPRESS_SSO,
	SuppressSSO = SUPPRESS_SSO
}

/// <summary>
/// Session and dialogs. A login waits for a user; only a test's SignInUser signs one in (and completes a waiting
/// login).
/// </summary>
public static class FacebookAndroid
{
	internal static bool s_SessionValid;
	internal static List<string> s_FriendIds = new List<string>();
	private static bool s_LoginWaiting;
	public static FacebookSessionLoginBehavior LoginBehavior;

	/// <summary>For tests: a user signs in, with these friends' ids.</summary>
	public static void SignInUser(params string[] friendIds)
	{
		s_SessionValid = true;
		s_FriendIds = new List<string>(friendIds);
		if (s_LoginWaiting)
		{
			s_LoginWaiting = false;
			FacebookManager.RaisePreLoginSucceeded();
		}
	}

	/// <summary>For tests: back to no user, nothing recorded.</summary>
	public static void SignOutUser()
	{
		s_SessionValid = false;
		s_LoginWaiting = false;
		s_FriendIds = new List<string>();
		Facebook.Posts.Clear();
	}

	public static void init(bool printDebug)
	{
	}

	public static bool isSessionValid()
	{
		return s_SessionValid;
	}

	public static void setSessionLoginBehavior(FacebookSessionLoginBehavior behavior)
	{
		LoginBehavior = behavior;
	}

	/// <summary>Succeeds at once for a signed-in user; otherwise the login waits for SignInUser.</summary>
	public static void loginWithPublishPermissions(string[] permissions)
	{
		if (s_SessionValid)
		{
			FacebookManager.RaisePreLoginSucceeded();
		}
		else
		{
			s_LoginWaiting = true;
		}
	}

	public static void reauthorizeWithReadPermissions(string[] permissions)
	{
		if (s_SessionValid)
		{
			FacebookManager.RaiseReauthorizationSucceeded();
		}
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
	}
}

/// <summary>The plugin's events.</summary>
public static class FacebookManager
{
	public static event Action preLoginSucceededEvent;
	public static event Action reauthorizationSucceededEvent;

	internal static void RaisePreLoginSucceeded()
	{
		if (preLoginSucceededEvent != null)
		{
			preLoginSucceededEvent();
		}
	}

	internal static void RaiseReauthorizationSucceeded()
	{
		if (reauthorizationSucceededEvent != null)
		{
			reauthorizationSucceededEvent();
		}
	}
}

/// <summary>A friend of the signed-in user.</summary>
public class FacebookFriend
{
	public string id;
}

/// <summary>Answer of a friends request.</summary>
public class FacebookFriendsResult
{
	public List<FacebookFriend> data = new List<FacebookFriend>();
}

/// <summary>Graph requests of the signed-in user; posts are recorded in Posts. The handlers get (error, result).</summary>
public class Facebook
{
	private static readonly Facebook s_Instance = new Facebook();
	/// <summary>Messages posted.</summary>
	public static readonly List<string> Posts = new List<string>();

	public static Facebook instance
	{
		get { return s_Instance; }
	}

	public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
	{
		FacebookFriendsResult result = new FacebookFriendsResult();
		if (FacebookAndroid.s_SessionValid)
		{
			foreach (string id in FacebookAndroid.s_FriendIds)
			{
				FacebookFriend friend = new FacebookFriend();
				friend.id = id;
				result.data.Add(friend);
			}
		}
		completionHandler(FacebookAndroid.s_SessionValid ? null : "Not signed in", result);
	}

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
	{
		if (!FacebookAndroid.s_SessionValid)
		{
			completionHandler("Not signed in", null);
			return;
		}
		Posts.Add(message);
		completionHandler(null, message);
	}
}
