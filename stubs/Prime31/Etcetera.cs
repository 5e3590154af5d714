// Stand-in for Prime31's Etcetera Android plugin (native dialogs, email composer, web view): records what is shown; nothing is sent.
using System.Collections.Generic;

/// <summary>Native dialogs: the progress dialog's message (null when hidden), emails composed and pages opened.</summary>
public static class EtceteraAndroid
{
	public static string ProgressMessage;
	/// <summary>Emails composed, as "to: subject".</summary>
	public static readonly List<string> Emails = new List<string>();
	/// <summary>Pages opened in the web view.</summary>
	public static readonly List<string> WebPages = new List<string>();

	public static void showProgressDialog(string title, string message)
	{
		ProgressMessage = message;
	}

	public static void hideProgressDialog()
	{
		ProgressMessage = null;
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Emails.Add(toAddress + ": " + subject);
	}

	public static void showWebView(string url)
	{
		WebPages.Add(url);
	}
}
