using UnityEngine;
using Xunit;

/// <summary>
/// E7: hazards and devices.
/// </summary>
public class HazardTests : MissionTest
{
	[Fact]
	public void ShotTeslaCoilShocksTheEnemyBesideItAndStaticDischargeShocksTheSquad()
	{
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		Enemy soldier = Enemy<Enemy, EnemyPathing>(new Vector3(3, 0, 12), false);
		soldier.m_MaxHealth = 200;
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		GameObject coilGo = Inactive("Tesla Coil");
		coilGo.transform.position = new Vector3(0, 0, 12);
		coilGo.layer = 28;
		coilGo.AddComponent<BoxCollider>().size = new Vector3(2, 8, 2);
		coilGo.AddComponent<InputManager>();
		TeslaCoil coil = coilGo.AddComponent<TeslaCoil>();
		coil.idleFx = Make<Animation>("Idle FX", coilGo);
		coil.attackFx = Make<Animation>("Attack FX", coilGo);
		coilGo.SetActive(true);
		GameObject discharge = Inactive("Static Discharge");
		discharge.transform.position = new Vector3(-20, 0, 0);
		discharge.AddComponent<BoxCollider>().isTrigger = true;
		discharge.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		discharge.AddComponent<Rigidbody>();
		discharge.AddComponent<StaticDischarge>();
		discharge.SetActive(true);
		CombatManager combat = StartCombat();

		Tap(coilGo);
		Assert.Contains(coilGo, combat.targetArray);
		Host.Step(60);
		Assert.Equal(50, soldier.CheckHealth());
		Assert.Equal(100, Get<float>(ninja.GetComponent<Player>(), "m_Health"));

		ninja.transform.position = discharge.transform.position;
		Host.Step(10);
		Assert.Equal(75, Get<float>(ninja.GetComponent<Player>(), "m_Health"));
		Assert.Empty(Host.Errors);
	}
}
