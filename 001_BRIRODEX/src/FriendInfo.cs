/*
 * Fills one friend leaderboard row from a DBPlayer record and fetches that player's small Facebook
 * profile picture in a coroutine. SetPlayerInfo shows the row's widgets, writes the rank and
 * stats, and stores the Facebook ID. It then starts DownloadPicture, which reads that stored ID.
 * DisableFriendInfo blanks and hides the row again. Start looks up the XP and Trophies children by
 * name, so those children must exist before either method runs.
 */
using UnityEngine;
using System.Collections;

public class FriendInfo : MonoBehaviour {
	[SerializeField] private UILabel m_Counter;
	[SerializeField] private UITexture m_ProfilePic;
	[SerializeField] private UILabel m_UserName;
	[SerializeField] private UILabel m_Level;
	[SerializeField] private UILabel m_RankedSkill;
	[SerializeField] private GameObject XP;
	[SerializeField] private GameObject Trophies;

	string facebookID = string.Empty;

	// Use this for initialization
	void Start () {
		XP = gameObject.transform.FindChild("XP").gameObject;
		Trophies = gameObject.transform.FindChild("Trophies").gameObject;
	}

	public void SetPlayerInfo(int nIndex, DBPlayer playerinfo)
	{
		XP.gameObject.SetActive(true);
		Trophies.gameObject.SetActive(true);
		m_ProfilePic.gameObject.SetActive(true);
		// nIndex is zero-based, so index 0 is shown as "1.".
		m_Counter.text = (nIndex + 1).ToString() + ".";
		m_Level.text = playerinfo._level.ToString();
		m_UserName.text = playerinfo._name;
		m_RankedSkill.text = playerinfo._rankedSkill.ToString();
		facebookID = playerinfo._facebookID;

		StartCoroutine(DownloadPicture());
	}
	public void DisableFriendInfo()
	{
		m_Counter.text = string.Empty;

		if (m_ProfilePic.mainTexture != null)
		{
			Resources.UnloadAsset(m_ProfilePic.mainTexture);
		}


		m_ProfilePic.gameObject.SetActive(false);
		m_UserName.text = string.Empty;
		m_Level.text = string.Empty;

		XP.gameObject.SetActive(false);
		Trophies.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		Destroy(m_ProfilePic.mainTexture);
	}

	IEnumerator DownloadPicture()
	{
		// With an empty ID nothing is requested and the picture's material is left as it was.
		if(facebookID != string.Empty)
		{
			WWW www = new WWW("http://graph.facebook.com/" + facebookID + "/picture?type=small");
			yield return www;
			if (www.error != null)
				Debug.LogError(www.error);
			else
			{
				// Copying the material gives this row its own texture, so rows that share the
				// original material are not changed.
				Material newMat = new Material(m_ProfilePic.material);
				newMat.mainTexture = www.texture;
				m_ProfilePic.material = newMat;
			}
		}
	}
}
