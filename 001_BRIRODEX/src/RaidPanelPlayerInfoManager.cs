/*
 * Shows one raid record on labels (raider level, name, time since the raid, gold, DM and trophy
 * changes) and keeps the raider's key for the Revenge button. UpdateRaidInfo has to run before a
 * Revenge click, because HandleClick loads that raider's PlayerLevel record from BigDB by the
 * stored key. The load is asynchronous, so the shield check and the HUD attack happen later, in
 * its callback.
 */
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
    
    /// <summary>
    /// Set only by UpdateRaidInfo, so it is null until that has run.
    /// </summary>
    string raiderKey;

    // Update is called once per frame
    void Update ()
    {        
    }

    void HandleClick( string buttonName)
    {
        switch(buttonName)
        {
            case "Replay":
                break;
            case "Revenge":
                Debug.Log("Click Revenge");
                // A shielded raider shows the notice; otherwise the HUD's raid confirmation (fee, shield warning) opens against them.
                ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
                server.m_Client.BigDB.Load("PlayerLevel", raiderKey, delegate(PlayerIOClient.DatabaseObject raider) {
                    // A shield counts only if the flag is set and the end time is still later than
                    // now in UTC, so a lapsed shield with the flag left true still allows the
                    // attack.
                    if (raider.GetBool("isShielded") && raider.GetDateTime("ShieldEndTime") > System.DateTime.UtcNow)
                        raidPanel.OpenPlayerShielded();
                    else
                    {
                        GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().HandleClick("Attack");
                        // Both are written just after the HUD handles "Attack", so the
                        // ServerController holds the target key and revenge flag once the callback
                        // returns.
                        server.RaidingKey = raiderKey;
                        server.isRevenge = true;
                    }
                });
                break;
        }
    }

    public void UpdateRaidInfo(RaidPanelManager.RaidInfo raidInfo, string timeSinceLastRaid )
    {        
        raiderKey = raidInfo.RaiderKey;
        playerLevelLabel.text = raidInfo.RaiderLevel.ToString();
        playerNameLabel.text = raidInfo.RaiderUserName;
        timeSinceLastRaidLabel.text = timeSinceLastRaid;
        // The values are shown as their plain ToString text, with no sign or formatting added.
        goldLost.text = raidInfo.GoldCurrencyChange.ToString();
        dmLost.text = raidInfo.DMCurrencyChange.ToString();
        trophiesChange.text = raidInfo.nPerformance.ToString();
    }
}
