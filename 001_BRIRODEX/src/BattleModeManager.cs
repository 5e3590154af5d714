using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Challenge (battle mode) rules, on the arena's "Combat Manager": sends ever harder enemy waves
/// through the PortalWave portals, keeps the score, kills and squad deaths, and banks each kill's
/// reward until the results screen pays it out.
/// </summary>
public class BattleModeManager : MonoBehaviour
{
	public bool m_bPaused;
	public int nScore;
	public int nWaveNum;
	public int totalKills;
	public int nDeaths;
	public int toRewardGold;
	public int toRewardDarkMatter;

	// A wave spawns for 60 seconds, then the squad gets a short breather.
	private const float WaveLength = 60f;
	private const float WaveBreak = 5f;

	private PortalWave m_PortalWave;
	private bool m_bStopped;
	private List<GameObject> m_DeadPlayers = new List<GameObject>();

	void Start()
	{
		foreach (Object found in FindObjectsOfType(typeof(PortalWave)))
		{
			m_PortalWave = (PortalWave)found;
		}
		if (m_PortalWave != null)
		{
			StartCoroutine(RunWaves());
		}
	}

	void Update()
	{
		// A squad member counts as one death each time it falls; a revive clears it.
		foreach (GameObject player in GetComponent<CombatManager>().GetOriginalPlayerArray())
		{
			if (player == null)
			{
				continue;
			}
			bool dead = player.GetComponent<AstarAI>().GetDeathStatus();
			if (dead && !m_DeadPlayers.Contains(player))
			{
				m_DeadPlayers.Add(player);
				nDeaths++;
			}
			else if (!dead && m_DeadPlayers.Contains(player))
			{
				m_DeadPlayers.Remove(player);
			}
		}
	}

	IEnumerator RunWaves()
	{
		while (!m_bStopped)
		{
			m_PortalWave.SpawnWave(BuildWave(nWaveNum));

			float fWait = 0f;
			while (fWait < WaveLength + WaveBreak)
			{
				if (!m_bPaused)
				{
					fWait += Time.deltaTime;
				}
				yield return null;
			}
			nWaveNum++;
		}
	}

	/// <summary>
	/// Wave 0 is plain aliens; grenadiers join from wave 1, rocketeers from 2, robot monkeys from 3,
	/// and every fifth wave brings a commander and a tank. Health, damage, points and reward grow
	/// with each wave.
	/// </summary>
	private List<PortalWave.EnemyInfo> BuildWave(int wave)
	{
		PortalWave.EnemyCamo camo = PortalWave.EnemyCamo.Viking;
		int health = 100 + 25 * wave;
		int damage = 10 + 2 * wave;
		int points = 10 + 5 * wave;
		int reward = 5 + wave;

		List<PortalWave.EnemyInfo> enemies = new List<PortalWave.EnemyInfo>();
		enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.Alien, camo, health, damage, 15, 1, points, reward));
		if (wave >= 1)
		{
			enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.AlienGrenadier, camo, health, damage, 20, 1, points, reward));
		}
		if (wave >= 2)
		{
			enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.AlienRocket, camo, health, damage * 2, 25, 1, points * 2, reward * 2));
		}
		if (wave >= 3)
		{
			enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.RoboMonkey, camo, health, damage, 15, 1, points, reward));
		}
		if (wave % 5 == 4)
		{
			enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.AlienBoss, camo, health * 5, damage * 2, 20, 1, points * 10, reward * 10));
			enemies.Add(new PortalWave.EnemyInfo(PortalWave.EnemyType.AlienTank, camo, health * 4, damage * 3, 30, 1, points * 8, reward * 8));
		}
		return enemies;
	}

	/// <summary>
	/// One killed enemy's points.
	/// </summary>
	public void AddScore(int points)
	{
		nScore += points;
		totalKills++;
	}

	/// <summary>
	/// One killed enemy's drop: its value in dark matter and half as much gold, paid out at the end.
	/// </summary>
	public void Reward(int drop)
	{
		toRewardDarkMatter += drop;
		toRewardGold += drop / 2;
	}

	/// <summary>
	/// The squad fell: no more waves.
	/// </summary>
	public void StopWaves()
	{
		m_bStopped = true;
		StopAllCoroutines();
		if (m_PortalWave != null)
		{
			m_PortalWave.StopWaves();
		}
	}
}
