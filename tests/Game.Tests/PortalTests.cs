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
}
