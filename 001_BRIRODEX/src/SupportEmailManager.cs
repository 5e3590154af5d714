using UnityEngine;

/// <summary>
/// The support mail form; ServerController.SendEmail reports back whether the mail went out. A
/// sent mail closes the form, a failed one leaves it open to try again.
/// </summary>
public class SupportEmailManager : MonoBehaviour
{
	public UILabel m_EmailFrom;
	public UILabel m_Subject;
	public UILabel m_Body;

	/// <summary>
	/// "Send": a message with a body goes to the server with the device id and the version.
	/// </summary>
	void HandleClick(string buttonName)
	{
		if (buttonName == "Send" && m_Body.text != string.Empty)
		{
			ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
			server.SendEmail(SystemInfo.deviceUniqueIdentifier, "2.0.1 ANDROID", m_EmailFrom.text, string.Empty, m_Subject.text, m_Body.text, this);
		}
	}

	public void EmailSent()
	{
		EtceteraAndroid.hideProgressDialog();
		Debug.Log("Support email sent");
		gameObject.SetActive(false);
	}

	public void EmailFailed()
	{
		EtceteraAndroid.hideProgressDialog();
		Debug.Log("Support email failed");
	}
}
