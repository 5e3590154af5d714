using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// E12 battle mode; E6 stage portals and waves.
/// </summary>
public class PortalTests : MissionTest
{
	[Fact]
	public void BattleWaveComesThroughAPortalAndKillsScore()
	{
		BuildScene();
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().m_bBattleMode = true;
		Enemy prefab = EnemyPrefab<Enemy, EnemyPathing>("Characters/Alien Viking Enemy");
		GameObject ninja = Ninja(0, new Vector3(0, 0, -6), 50);
		GameObject portal = Inactive("Portal 1");
		portal.transform.position = new Vector3(0, 0, 10);
		PortalBattle battle = portal.AddComponent<PortalBattle>();
		battle.m_Portal = new GameObject("Portal FX");
		battle.m_Portal.transform.parent = portal.transform;
		battle.m_PortalSpawn = Make<Animation>("Spawn FX", portal);
		battle.m_EnterPoint = new GameObject("Enter").transform;
		battle.m_EnterPoint.position = new Vector3(0, 0, 4);
		portal.SetActive(true);
		PortalWave waves = Make<PortalWave>("Portal Wave");
		waves.m_Portals = new GameObject[] { portal };
		waves.HitFXPrefab_1 = Host.CreatePrefab("Hearts");
		waves.HitFXPrefab_2 = Host.CreatePrefab("Heart");
		waves.HitAxeFX = Host.CreatePrefab("Axe");
		GameObject arena = Inactive("Combat Manager");
		CombatManager combat = arena.AddComponent<CombatManager>();
		BattleModeManager mode = arena.AddComponent<BattleModeManager>();
		arena.SetActive(true);
		Host.Step(2);

		GameObject alien = combat.lvlEnemyContainer[0];
		Assert.Equal(10, alien.GetComponent<Enemy>().nPoints);
		Assert.Equal(100, alien.GetComponent<Enemy>().CheckHealth());
		Host.Step(20);
		Tap(alien);
		Host.Step(200);
		Assert.True(alien == null);
		Assert.Equal(10, mode.nScore);
		Assert.Equal(1, mode.totalKills);
		Assert.Equal(5, mode.toRewardDarkMatter);
		Assert.Equal(2, mode.toRewardGold);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SquadEnteringTheTriggerOpensAPortalWhoseWavesComeAndThenItCloses()
	{
		BuildScene();
		EnemyPrefab<Enemy, EnemyPathing>("Characters/Alien Viking Enemy");
		GameObject ninja = Ninja(0, new Vector3(0, 0, -20));
		CombatManager combat = StartCombat();
		GameObject portal = Inactive("Portal");
		portal.transform.position = new Vector3(0, 0, 10);
		new GameObject("EnterPoint").transform.parent = portal.transform;
		portal.transform.FindChild("EnterPoint").localPosition = new Vector3(0, 0, -4);
		GameObject zone = Inactive("Trigger", portal);
		zone.transform.localPosition = new Vector3(0, 0, -10);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.GetComponent<BoxCollider>().size = new Vector3(10, 4, 4);
		zone.AddComponent<Rigidbody>();
		zone.AddComponent<StageTrigger>();
		zone.SetActive(true);
		StagePortal stage = portal.AddComponent<StagePortal>();
		stage.isActive = true;
		stage.Era = StagePortal.EnemyEra.Viking;
		stage.EnemyWaveList = new List<StagePortal.EnemyType> { StagePortal.EnemyType.Alien_Base, StagePortal.EnemyType.Alien_Base };
		stage.CountPerWave = new List<int> { 2, 1 };
		stage.DMCountRate = new List<Vector2> { new Vector2(1, 5), new Vector2(1, 5) };
		stage.GoldCountRate = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 0) };
		stage.HealthDamage = new List<Vector2> { new Vector2(60, 0), new Vector2(80, 0) };
		stage.m_Portal = new GameObject("Portal FX");
		stage.m_PortalSpawn = Make<Animation>("Spawn", portal);
		stage.m_PortalEnd = Make<Animation>("End", portal);
		stage.HitFXPrefab_1 = Host.CreatePrefab("Hearts");
		stage.HitFXPrefab_2 = Host.CreatePrefab("Heart");
		stage.HitAxeFX = Host.CreatePrefab("Axe");
		portal.SetActive(true);
		Host.Step(30);
		Assert.Empty(combat.lvlEnemyContainer);

		ninja.transform.position = new Vector3(0, 0, 0);
		Host.Step(2);
		Assert.Equal(2, combat.lvlEnemyContainer.Count);
		Assert.Equal(60, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step();
		foreach (GameObject alien in combat.lvlEnemyContainer.ToArray())
		{
			alien.SendMessage("TakeDamage", 100);
		}
		Host.Step(150);
		Assert.Single(combat.lvlEnemyContainer);
		Assert.Equal(80, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step();
		combat.lvlEnemyContainer[0].SendMessage("TakeDamage", 100);
		Host.Step(150);
		Assert.Empty(combat.lvlEnemyContainer);
		Assert.True(portal == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BarracksSendsAnEnemyEveryTenSecondsUpToFive()
	{
		BuildScene();
		EnemyPrefab<Enemy, EnemyPathing>("Characters/Ninja Enemy");
		GameObject ninja = Ninja(0, Vector3.zero);
		CombatManager combat = StartCombat();
		GameObject portal = Inactive("Barracks");
		portal.transform.position = new Vector3(0, 0, 10);
		new GameObject("EnterPoint").transform.parent = portal.transform;
		GameObject zone = Inactive("Trigger", portal);
		zone.transform.localPosition = new Vector3(0, 0, -10);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.AddComponent<Rigidbody>();
		zone.AddComponent<PortalTrigger>();
		zone.SetActive(true);
		PortalBarracks barracks = portal.AddComponent<PortalBarracks>();
		barracks.spawnedEnemyHealth = 70;
		barracks.m_Portal = new GameObject("Portal FX");
		barracks.m_PortalSpawn = Make<Animation>("Spawn", portal);
		barracks.HitFXPrefab_1 = Host.CreatePrefab("Hearts");
		barracks.HitFXPrefab_2 = Host.CreatePrefab("Heart");
		barracks.HitAxeFX = Host.CreatePrefab("Axe");
		portal.SetActive(true);
		Host.Step(2);
		Assert.True(barracks.startSpawning);
		ninja.transform.position = new Vector3(0, 0, -300);

		Host.Step(305);
		Assert.Single(combat.lvlEnemyContainer);
		Assert.Equal(70, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step(2100);
		Assert.Equal(5, combat.lvlEnemyContainer.Count);
		Assert.Empty(Host.Errors);
	}
}
