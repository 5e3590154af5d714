using UnityEngine;

/// <summary>
/// The support mail form; ServerController.SendEmail reports back whether the mail went out. A
/// sent mail closes the form, a failed one leaves it open to try again.
/// </summary>
public class SupportEmailManager : MonoBehaviour
{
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
