using UnityEngine;

public class RaidPanelPlayerInfoManager : MonoBehaviour
{    
    [SerializeField]
    RaidPanelManager raidPanel;
    [SerializeField]
    UILabel playerLevelLabel;
    [SerializeField]
    UILabel playerNameLabel;
    [SerializeField]
    UILabel timeSinceLastRaidLabel;
    [SerializeField]
    UILabel goldLost;
    [SerializeField]
    UILabel dmLost;
    [SerializeField]
    UILabel trophiesChange;    

    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
    {        
    }

    /// <summary>
    /// Only the "Revenge" name acts; any other button name falls through with no effect.
    /// </summary>
    void HandleClick( string buttonName)
    {
        switch(buttonName)
        {
            case "Replay":
                break;
            case "Revenge":
                Debug.Log("Click Revenge");
                raidPanel.OpenPlayerShielded();
                break;
        }
    }

    /// <summary>
    /// Values go into the labels unformatted, so losses show with whatever sign RaidInfo holds, and
    /// the time text is shown exactly as passed.
    /// </summary>
    public void UpdateRaidInfo(RaidPanelManager.RaidInfo raidInfo, string timeSinceLastRaid )
    {        
        playerLevelLabel.text = raidInfo.RaiderLevel.ToString();
        playerNameLabel.text = raidInfo.RaiderUserName;
        timeSinceLastRaidLabel.text = timeSinceLastRaid;
        goldLost.text = raidInfo.GoldCurrencyChange.ToString();
        dmLost.text = raidInfo.DMCurrencyChange.ToString();
        trophiesChange.text = raidInfo.nPerformance.ToString();
    }
}
