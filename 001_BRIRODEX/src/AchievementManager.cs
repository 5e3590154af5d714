/*
 * Tracks achievement progress as integer counters kept in PlayerPrefs. The single instance is
 * built on first use of Instance and reads each counter from its key, with 0 as the default. Each
 * Report method that counts something adds one to its field, writes it back under the same key and
 * saves at once, then calls the matching check method. This keeps the stored value in step with
 * the one in memory.
 */
using UnityEngine;

public class AchievementManager
{
    /// <summary>
    /// Mirrors the achFirstAttempt key; only ReportFirstAttemptBonus changes it, by one per call.
    /// </summary>
    private int m_nFirstAttempt;

    /// <summary>
    /// Kill counters, one per kind of destroyed target, each written to its own PlayerPrefs key by
    /// ReportKill.
    /// </summary>
    private int m_nHarvesterKills;
    private int m_nPortalKills;
    private int m_nTowerKills;
    /// <summary>
    /// Counts every ReportGuardianUnlock call and is stored under achGuardianUnlock.
    /// </summary>
    private int m_nTimeGuardian;

    private bool m_bCompletedColonial;
    private bool m_bCompletedEgypt;
    private bool m_bCompletedGreenland;

    /// <summary>
    /// Used as selectors for ReportKill and ReportLevelComplete; inside those switches, only the
    /// values named in a case have any effect.
    /// </summary>
    public enum Achievements
    {
        Tutorial_Achievement,
        Colonial_Achievement,
        Egypt_Achievement,
        Greenland_Achievement,
        BlackHole_Achievement,
        StealthMission_Achievement,
        Harvester_Achievement,
        Portal_Achievement,
        SniperTower_Achievement,
        FreeThreeGuardians_Achievement,
        FullyUpgradeGuardian_Achievement,
        FullyUpgradeWeapon_Achievement,
        FullyUpgradePower_Achievement,
        FailMission_Achievement,
        FindAllChrono_Achievement,
        FindAllScrolls_Achievement,
        FirstAttemptBonus_Achievement,
    };

    private static AchievementManager _instance;
    /// <summary>
    /// Private, so Instance is the only way to build one; keys that were never written load as 0.
    /// </summary>
    private AchievementManager()
    {
        m_nFirstAttempt = PlayerPrefs.GetInt("achFirstAttempt", 0);

        m_nHarvesterKills = PlayerPrefs.GetInt("achHarvesterKill", 0);
        m_nPortalKills = PlayerPrefs.GetInt("achPortalKill", 0);
        m_nTowerKills = PlayerPrefs.GetInt("achTowerKill", 0);
        m_nTimeGuardian = PlayerPrefs.GetInt("achGuardianUnlock", 0);
    }

    /// <summary>
    /// Created lazily on first access; later accesses return the same object and do not read
    /// PlayerPrefs again.
    /// </summary>
    public static AchievementManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AchievementManager();

            return _instance;
        }
    }

    public void CheckAllAchievements()
    {
    }

    public void ReportMissionFailure ()
    {
    }

    #region First Attempt
    public void ReportFirstAttemptBonus()
    {
        // Increment the failed attempts on this level
        m_nFirstAttempt++;
        PlayerPrefs.SetInt("achFirstAttempt", m_nFirstAttempt);
        // Save writes PlayerPrefs to disk now rather than at application quit, so the new count
        // survives an abrupt exit.
        PlayerPrefs.Save();

        // Check the progress.
        CheckFirstAttemptBonus();
    }

    private void CheckFirstAttemptBonus()
    {
    }
    #endregion

    #region Scrolls
    /// <summary>
    /// A scroll counts as found when the PlayerPrefs int under its id is 1; GetInt without a
    /// default returns 0 for a missing key, so scrolls never flagged are not counted.
    /// </summary>
    public void CheckScrollAchievement()
    {
        int nScrollsFound = 0;
        int numScrolls = CollectiblesManager.Instance.ninjaScrolls.Count;
        for (int i = 0; i < CollectiblesManager.Instance.ninjaScrolls.Count; i++)
        {
            int value = PlayerPrefs.GetInt(CollectiblesManager.Instance.ninjaScrolls[i].id);
            if (value == 1)
            {
                nScrollsFound++;
            }
        }
    }
    #endregion

    #region Chrono
    /// <summary>
    /// Uses the same test as the scroll count, but ids containing Artifact are skipped before
    /// either counter moves: 10 entries with 2 artifacts and 5 others flagged 1 give nFactsFound 5
    /// and numFacts 8.
    /// </summary>
    public void CheckChronoFactAchievement()
    {
        int nFactsFound = 0;
        int numFacts = 0;
        for (int i = 0; i < CollectiblesManager.Instance.chronoFacts.Count; i++)
        {
            if (CollectiblesManager.Instance.chronoFacts[i].id.Contains("Artifact"))
                continue;
                
            int value = PlayerPrefs.GetInt(CollectiblesManager.Instance.chronoFacts[i].id);
            if (value == 1)
            {
                nFactsFound++;
            }

            numFacts++;
        }
    }
    #endregion

    #region Black Hole
    public void ReportBlackHoleUnlock()
    {
    }
    #endregion

    #region Stealth
    public void ReportStealthUnlock()
    {
    }
    #endregion

    #region Upgrades
    public void ReportGuardianUpgradeUnlock()
    {
    }

    public void ReportWeaponUpgradeUnlock()
    {
    }

    public void ReportPowerUpgradeUnlock()
    {
    }
    #endregion

    #region Mission Complete
    public void ReportLevelComplete(Achievements _achievement)
    {
        switch(_achievement)
        {
            case Achievements.Colonial_Achievement:
            break;

            case Achievements.Egypt_Achievement:
            break;

            case Achievements.Greenland_Achievement:
            break;
        }

    }
    #endregion

    #region Tutorial
    public void ReportTutorialUnlock()
    {
        CheckTutorialUnlock();
    }

    private void CheckTutorialUnlock()
    {
    }
    #endregion

    #region Time Guardian
    public void ReportGuardianUnlock()
    {
        // Increment the total time guardian activations
        m_nTimeGuardian++;
        PlayerPrefs.SetInt("achGuardianUnlock", m_nTimeGuardian);
        PlayerPrefs.Save();

        // Check the progress.
        CheckGuardianUnlock();
    }

    public void CheckGuardianUnlock()
    {
    }
    #endregion

    #region Kills
    /// <summary>
    /// Only the three kill values change a counter; any other value matches no case but still saves
    /// and runs CheckKillProgress.
    /// </summary>
    public void ReportKill(Achievements _achievement)
    {
        switch(_achievement)
        {
            // Destroyed Harvester
            case Achievements.Harvester_Achievement:
            {
                // Increment harvester kills
                m_nHarvesterKills++;
                PlayerPrefs.SetInt("achHarvesterKill", m_nHarvesterKills);
            }
            break;

            // Destroyed Portal
            case Achievements.Portal_Achievement:
            {
                // Increment portal kills
                m_nPortalKills++;
                PlayerPrefs.SetInt("achPortalKill", m_nPortalKills);
            }
            break;

            // Destroyed Tower
            case Achievements.SniperTower_Achievement:
            {
                // Increment tower kills
                m_nTowerKills++;
                PlayerPrefs.SetInt("achTowerKill", m_nTowerKills);
            }
            break;
        }

        // One Save after the switch covers whichever counter was set.
        PlayerPrefs.Save();

        // Check the progress.
        CheckKillProgress();
    }

    public void CheckKillProgress()
    {
    }
    #endregion
}
