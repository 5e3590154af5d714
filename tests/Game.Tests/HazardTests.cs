/*
 * Builds hazards and a villager inactive in a mission scene, sets their parts, activates them and
 * starts combat through the MissionTest helpers. It then steps the host and checks health, lists
 * and positions. HazardTests covers a Tesla coil, a static discharge field and a UFO spotlight.
 * VillagerTests covers a fleeing villager, a guardian marker, and the revive panel reached by
 * tapping a fallen member. Each test ends by asserting that the host logged no errors.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Hazards and devices.
/// </summary>
public class HazardTests : MissionTest
{
	[Fact]
	public void ShotTeslaCoilShocksTheEnemyBesideItAndStaticDischargeShocksTheSquad()
	{
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(3, 0, 12), false);
		soldier.m_MaxHealth = 200;
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		// The coil sits at (0,0,12), 3 units from the soldier at (3,0,12). It carries an
		// InputManager so it can be tapped.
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

		// Tapping the coil adds it to the combat manager's targets. After 60 steps the 200-health
		// soldier beside it is at 50, while the ninja at the origin keeps 100.
		Tap(coilGo);
		Assert.Contains(coilGo, combat.targetArray);
		Host.Step(60);
		Assert.Equal(50, soldier.CheckHealth());
		Assert.Equal(100, Get<float>(ninja.GetComponent<Player>(), "m_Health"));

		// Moving the ninja into the discharge box centred at (-20,0,0) costs it 25 health, from
		// 100 to 75, within 10 steps.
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
		// The spotlight, a trigger with a Rigidbody, hangs 18 units below the UFO at (0,20,40).
		// The area's child "Hover" sits 20 units above the area's centre.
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
		// With the ninja at z -20, outside the 20 by 20 area centred at z 10, the UFO has not
		// moved after 30 steps.
		Host.Step(30);
		Assert.Equal(new Vector3(0, 20, 40), ufo.transform.position);

		// Once the ninja stands in the area, the spotlight joins the attackers, fires with its own
		// enemy weapon and lowers the ninja's health.
		ninja.transform.position = new Vector3(0, 0, 10);
		Host.Step(240);
		Assert.Contains(spot, combat.attackerList);
		Assert.True(ninja.GetComponent<Player>().weapon != sweep.weapon && sweep.weapon.isEnemy);
		Assert.True(Get<float>(ninja.GetComponent<Player>(), "m_Health") < 100);
		Assert.Empty(Host.Errors);
	}
}

/// <summary>
/// The villager, the squad's tap proxy, the guardian marker.
/// </summary>
public class VillagerTests : MissionTest
{
	[Fact]
	public void VillagerPatrolsFleesAnEnemyAndDiesAfterHerHits()
	{
		BuildScene();
		Ninja(0, new Vector3(-40, 0, 0));
		GameObject go = Inactive("Viking Villager");
		go.layer = 27;
		go.AddComponent<BoxCollider>().size = new Vector3(1, 3, 1);
		go.AddComponent<Seeker>();
		go.AddComponent<RVOController>();
		go.AddComponent<InputManager>();
		VikingFemale villager = go.AddComponent<VikingFemale>();
		villager.model = new GameObject("Model");
		villager.model.transform.parent = go.transform;
		villager.model.AddComponent<Animation>();
		villager.NPCMesh = Make<SkinnedMeshRenderer>("Mesh", villager.model);
		villager.transform_copy = Host.CreatePrefab("Copy").transform;
		villager.iceBlockFx = Host.CreatePrefab("Ice");
		villager.iceBreakFx = Host.CreatePrefab("IceBreak");
		villager.iceBlockLoop = Host.CreatePrefab("IceLoop");
		// The patrol route is the children of patrolPathParent, here nodes at z 10 and z 20. After
		// 450 steps the villager must be past z 3.
		villager.patrolPathParent = new GameObject("Route");
		new GameObject("Node A").transform.parent = villager.patrolPathParent.transform;
		new GameObject("Node B").transform.parent = villager.patrolPathParent.transform;
		villager.patrolPathParent.transform.GetChild(0).position = new Vector3(0, 0, 10);
		villager.patrolPathParent.transform.GetChild(1).position = new Vector3(0, 0, 20);
		villager.HitsAllowed_Health = 2;
		go.SetActive(true);
		StartCombat();

		Host.Step(450);
		Assert.True(go.transform.position.z > 3);
		Vector3 before = go.transform.position;
		// The soldier appears 6 units ahead of the villager on z. Within 150 steps she must have
		// moved at least 2 units back.
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(before + new Vector3(0, 0, 6), false);
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		Host.Step(150);
		Assert.True(go.transform.position.z < before.z - 2);

		// With HitsAllowed_Health at 2, the first hit leaves her active and the second destroys
		// her within 90 steps.
		villager.TakeDamage(go.transform.position + Vector3.forward);
		Host.Step();
		Assert.True(go.activeSelf);
		villager.TakeDamage(go.transform.position + Vector3.forward);
		Host.Step(90);
		Assert.True(villager == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FallenMembersProxyOpensTheRevivePanelAndTheGuardianMarkerEndsOnce()
	{
		BuildScene();
		HudScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		GameObject marker = Inactive("Guardian Marker");
		marker.transform.position = new Vector3(0, 0, 20);
		marker.AddComponent<BoxCollider>().isTrigger = true;
		marker.AddComponent<Rigidbody>();
		GuardianTrigger guardian = marker.AddComponent<GuardianTrigger>();
		guardian.m_Animation = Make<Animation>("Marker", marker);
		marker.SetActive(true);
		CombatManager combat = StartCombat();

		// Reaching the marker plays its end animation and disables its collider, so it cannot
		// trigger again.
		ninja.transform.position = marker.transform.position;
		Host.Step(2);
		Assert.True(guardian.m_Animation.IsPlaying("ANM_MarkerTGEnd01"));
		Assert.False(marker.collider.enabled);

		// 150 damage fells the ninja and opens the revive panel for it. After that panel is
		// destroyed, tapping the fallen ninja opens a new one for the same target.
		ninja.SendMessage("TakeDamage", 150f);
		GameObject revive = GameObject.Find("RevivePanel");
		Assert.Same(ninja, revive.GetComponent<ReviveManager>().objectToRevive);
		Assert.True(combat.revivePanelShowing);
		Object.Destroy(revive);
		Host.Step(2);
		Tap(ninja);
		Assert.Same(ninja, GameObject.Find("RevivePanel").GetComponent<ReviveManager>().objectToRevive);
		Assert.Empty(Host.Errors);
	}
}
