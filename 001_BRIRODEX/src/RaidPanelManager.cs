/*
 * Builds the list of raids made against the player. CreateRaidPanels clones a template row for
 * each RaidInfo, stacks the rows under raidPanel and gives each row its record and a relative-time
 * label. OpenPlayerShielded swaps the raid list for the shielded notice, and the CloseShielded
 * click swaps it back; Close tells the HUD to destroy the window and hides this panel.
 */
using UnityEngine;
using System.Collections.Generic;
public class RaidPanelManager : MonoBehaviour
{
    /// <summary>
    /// One raid record. nPerformance is summed across rows in CreateRaidPanels, and RaidTime is
    /// subtracted from UtcNow, so the age label is only right when RaidTime is in UTC.
    /// </summary>
    public class RaidInfo
    {
        public int nPerformance;
        public bool didLose;
        public int DMCurrencyChange;
        public int GoldCurrencyChange;
        public string RaiderKey;
        public string RaiderUserName;
        public System.DateTime RaidTime;
        public int RaiderLevel;
    }

    [SerializeField]
    GameObject playerShielded;

    List<RaidPanelPlayerInfoManager> raidPanels = new List<RaidPanelPlayerInfoManager>();

    [SerializeField]
    GameObject raidPanel;

    [SerializeField]
    GameObject raidTemp;

    [SerializeField]
    UILabel totalScore;

    List<RaidInfo> newRaids = new List<RaidInfo>();

    void Start()
    {

    }

    void Update()
    {
    
    }

    void HandleClick(string name)
    {
        switch (name)
        {
            case "Close":
                {
                    GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().DestroyRaidedWindow();
                    gameObject.SetActive(false);
                    break;
                }
            case "CloseShielded":
                {
                    raidPanel.transform.parent.gameObject.SetActive(true);
                    
                    playerShielded.SetActive(false);
                    break;
                }
        } 
    }

    public void CreateRaidPanels(List<RaidInfo> _raidInfo)
    {
        int totalRaidMult = 0; 
		for (int i = 0; i < _raidInfo.Count; ++i )
		{
            GameObject panel = Instantiate(raidTemp, Vector3.zero, Quaternion.identity) as GameObject;
            raidPanels.Add(panel.GetComponent<RaidPanelPlayerInfoManager>());
            panel.transform.parent = raidPanel.transform;
            panel.transform.localScale =Vector3.one;
            // Rows sit 128 units apart going down; for example, the third raid (i = 2) is placed
            // at y = -256.
            panel.transform.localPosition = new Vector3(0, -128 * i, 0);
            // Chooses the largest whole unit: 1 day 5 hours gives "1 Day ago", and 3 hours 20
            // minutes gives "3 Hours ago". Anything under 2 minutes gives "1 Minute ago", and a
            // RaidTime in the future leaves the label empty.
            System.TimeSpan difference = System.DateTime.UtcNow - _raidInfo[i].RaidTime;
            string szTimeAgo = "";
            if (difference.Days == 1)
                szTimeAgo = "1 Day ago";
            else if (difference.Days > 1)
                szTimeAgo = difference.Days + " Days ago";
            else if (difference.Hours == 1)
                szTimeAgo = "1 Hour ago";
            else if (difference.Hours > 1)
                szTimeAgo = difference.Hours + " Hours ago";
            else if (difference.Minutes > 1)
                szTimeAgo = difference.Minutes + " Minutes ago";
            else if (difference.Minutes == 1 || difference.Minutes == 0)
                szTimeAgo = "1 Minute ago";
            totalRaidMult += _raidInfo[i].nPerformance;
            raidPanels[i].UpdateRaidInfo(_raidInfo[i], szTimeAgo);
            // Sends CheckParent to the row and all its children; rows without a receiver raise no
            // error.
            raidPanels[i].BroadcastMessage("CheckParent" , SendMessageOptions.DontRequireReceiver);
		}
		// The template is hidden after cloning so it does not show up as an extra row.
		raidTemp.gameObject.SetActive(false);
    }

    public void OpenPlayerShielded()
    {
        raidPanel.transform.parent.gameObject.SetActive(false);
        playerShielded.SetActive(true);
    }
}
