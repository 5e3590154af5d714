/*
 * Fills one leaderboard row from a DBPlayer. The zero-based index and the stored level are each
 * shown one higher, so index 0 with _level 4 reads "1." and "5". The ranked skill, raids won and
 * defenses won are shown with their text prefixes.
 */
using UnityEngine;

public class TopPlayerInfo : MonoBehaviour
{
    [SerializeField]
    UILabel m_Counter;
    [SerializeField]
    UILabel m_Level;
    [SerializeField]
    UILabel m_Username;
    [SerializeField]
    UILabel m_RankedSkill;
    [SerializeField]
    UILabel m_RankedMatchesWon;
    [SerializeField]
    UILabel m_RankedDefended;

    public void SetPlayerInfo(int nIndex , DBPlayer playerinfo)
    {
        m_Counter.text = (nIndex + 1).ToString() + ".";
        m_Level.text = (playerinfo._level + 1).ToString();
        m_Username.text = playerinfo._name;
        m_RankedSkill.text = playerinfo._rankedSkill.ToString();
        m_RankedDefended.text = "Defenses Won: " + playerinfo._rankedMatchesDefended.ToString();
        m_RankedMatchesWon.text = "Raids Won: " + playerinfo._rankedMatchesWon;
    }
}
