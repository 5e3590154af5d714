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
		soldier.StoppingDistance = global::Enemy.Distance.Unlimited;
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

	[Fact]
	public void UfoSpotlightFindsTheSquadMemberInItsAreaLocksOnAndFires()
	{
		BuildScene();
		GameObject ninja = Ninja(0, new Vector3(0, 0, -20));
		GameObject ufo = Inactive("UFO Spotter");
		ufo.transform.position = new Vector3(0, 20, 40);
		UFOTransition transition = ufo.AddComponent<UFOTransition>();
		GameObject spot = Inactive("Spotlight", ufo);
		spot.transform.localPosition = new Vector3(0, -18, 0);
		new GameObject("Light Mesh").transform.parent = spot.transform;
		spot.AddComponent<MeshCollider>().isTrigger = true;
		spot.AddComponent<Rigidbody>();
		SpotlightSweep sweep = spot.AddComponent<SpotlightSweep>();
		spot.SetActive(true);
		new GameObject("Shaft").transform.parent = ufo.transform;
		Gun(ufo, 10);
		ufo.SetActive(true);
		GameObject areas = Inactive("UFO Areas");
		areas.AddComponent<UFOTriggerManager>();
		GameObject area = Inactive("Area", areas);
		area.transform.position = new Vector3(0, 0, 10);
		area.AddComponent<BoxCollider>().isTrigger = true;
		area.GetComponent<BoxCollider>().size = new Vector3(20, 4, 20);
		area.AddComponent<Rigidbody>();
		area.AddComponent<UFOTrigger>();
		new GameObject("Hover").transform.parent = area.transform;
		area.transform.GetChild(0).localPosition = new Vector3(0, 20, 0);
		areas.SetActive(true);
		area.SetActive(true);
		CombatManager combat = StartCombat();
		Host.Step(30);
		Assert.Equal(new Vector3(0, 20, 40), ufo.transform.position);

		ninja.transform.position = new Vector3(0, 0, 10);
		Host.Step(240);
		Assert.Contains(spot, combat.attackerList);
		Assert.True(ninja.GetComponent<Player>().weapon != sweep.weapon && sweep.weapon.isEnemy);
		Assert.True(Get<float>(ninja.GetComponent<Player>(), "m_Health") < 100);
		Assert.Empty(Host.Errors);
	}
}
