// Stand-in for Prime31's Etcetera Android plugin (native dialogs, email composer, web view): records the emails composed; nothing is sent.
using System.Collections.Generic;

/// <summary>Native dialogs: emails composed are recorded; the progress dialog and the web view show nothing.</summary>
public static class EtceteraAndroid
{
	/// <summary>Emails composed, as "to: subject".</summary>
	public static readonly List<string> Emails = new List<string>();

	public static void showProgressDialog(string title, string message)
	{
	}

	public static void hideProgressDialog()
	{
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Emails.Add(toAddress + ": " + subject);
	}

	public static void showWebView(string url)
	{
	}
}
