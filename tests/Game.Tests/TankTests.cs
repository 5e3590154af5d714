/*
 * Tests tanks inside a mission scene built with MissionTest helpers: a tank the squad drives, an
 * enemy tank that patrols and attacks, and a tank dropped in through a prison's portal. Tank
 * builds the drivable tank together with the trigger and HUD bar prefabs it loads; with inScene
 * false it also registers that tank as the Vehicle_Controllable prefab. EnemyTank reuses the
 * explosion of that loaded prefab, so any test that builds an enemy tank must call Tank(…, false)
 * first. Every test ends by asserting that the host logged no errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tanks.
/// </summary>
public class TankTests : MissionTest
{
	/// <summary>
	/// Registers, under the given path, a prefab with a UIFollowTarget and a child UISlider
	/// progress bar.
	/// </summary>
	static void HudBar(string path)
	{
		GameObject bar = Host.CreatePrefab(path);
		bar.AddComponent<UIFollowTarget>();
		Host.CreatePrefab("Progress Bar").AddComponent<UISlider>().transform.parent = bar.transform;
		Host.SetPrefab(path, bar);
	}

	/// <summary>The drivable tank as the level holds it, with its trigger prefab and HUD bar.</summary>
	VehicleControl Tank(Vector3 pos, bool inScene = true)
	{
		// The check keeps repeated calls from adding a second CameraFollow to the camera.
		if (cam.GetComponent<CameraFollow>() == null)
			cam.gameObject.AddComponent<CameraFollow>();
		GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
		new GameObject("AbilityPanel").transform.parent = hudCam.transform;
		new GameObject("SideArmPanel").transform.parent = hudCam.transform;
		HudBar("HUD/VehicleHUD");
		GameObject trigger = Host.CreatePrefab("TriggerHelper_Tank");
		// The trigger and its blocker child are registered as the Triggers/TriggerHelper_Tank
		// prefab. The trigger's box is 6 by 4 by 8, and the blocker's box is 4 by 1 by 7.
		trigger.layer = 20;
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		trigger.GetComponent<BoxCollider>().size = new Vector3(6, 4, 8);
		trigger.AddComponent<Rigidbody>();
		trigger.AddComponent<InputManager>();
		TriggerHelper_Tank helper = trigger.AddComponent<TriggerHelper_Tank>();
		helper.blocker = Host.CreatePrefab("Blocker");
		helper.blocker.AddComponent<BoxCollider>().size = new Vector3(4, 1, 7);
		helper.blocker.transform.parent = trigger.transform;
		Host.SetPrefab("Triggers/TriggerHelper_Tank", trigger);

		// The tank object stays inactive until the caller has finished setting up the scene. With
		// inScene false, it is named Vehicle_Controllable, registered as that prefab and activated
		// here.
		GameObject go = Inactive(inScene ? "Vehicle" : "Vehicle_Controllable");
		go.tag = "Vehicle_Control";
		go.transform.position = pos;
		go.AddComponent<Seeker>();
		go.AddComponent<RVOController>();
		go.AddComponent<InputManager>();
		go.AddComponent<AudioSource>();
		VehiclePathing path = go.AddComponent<VehiclePathing>();
		path.turret = new GameObject("Turret");
		path.turret.transform.parent = go.transform;
		path.transform_copy = Host.CreatePrefab("Copy").transform;
		VehicleControl tank = go.AddComponent<VehicleControl>();
		new GameObject("Tank").transform.parent = go.transform;
		new GameObject("HealthPivot").transform.parent = go.transform;
		tank.explosion = Host.CreatePrefab("Fusion");
		GameObject mod = Host.CreatePrefab("MODifyer");
		mod.transform.parent = tank.explosion.transform;
		Host.CreatePrefab("Animator").AddComponent<Animation>().transform.parent = mod.transform;
		tank.m_ExplosionSound = Make<AudioSource>("Boom", go);
		tank.occupantsPos = new List<Transform>();
		// 300 is the health that the Med Kit restores and that a 400-damage hit exceeds in the
		// first test.
		tank.m_MaxHealth = 300;
		// The turret gun's muzzle sits 4.5 units ahead of the turret.
		Gun(path.turret, 40).muzzleJoint.transform.localPosition = new Vector3(0, 0, 4.5f);
		if (!inScene)
		{
			Host.SetPrefab("Vehicle_Controllable", go);
			go.SetActive(true);
		}
		return tank;
	}

	/// <summary>An enemy tank (VehicleEnemy, VehiclePatrol, a turret gun), in the scene or as the "Characters/Vehicle" prefab.</summary>
	VehicleEnemy EnemyTank(bool inScene)
	{
		GameObject go = Inactive(inScene ? "Enemy Tank" : "Vehicle");
		go.layer = 22;
		go.AddComponent<InputManager>();
		go.AddComponent<RVOController>();
		go.AddComponent<VehiclePatrol>();
		VehicleEnemy tank = go.AddComponent<VehicleEnemy>();
		// 200 health, with a dark matter drop rate of 1 and a value of 7, so its death leaves an
		// Antimatter drop.
		tank.m_MaxHealth = 200;
		tank.darkMatterDropRate = 1;
		tank.darkMatterValue = 7;
		new GameObject("Tank").transform.parent = go.transform;
		new GameObject("HealthPivot").transform.parent = go.transform;
		GameObject turret = new GameObject("Turret");
		turret.transform.parent = go.transform;
		turret.AddComponent<TagScript>();
		Gun(turret, 20);
		// This reads the Vehicle_Controllable prefab registered by Tank(…, false), so it fails if
		// that call has not been made.
		tank.explosion = ((GameObject)Resources.Load("Vehicle_Controllable")).GetComponent<VehicleControl>().explosion;
		tank.m_TankExplosion = Make<AudioSource>("Boom", go);
		if (!inScene)
		{
			// Registered as Characters/Vehicle, the prefab that the portal test spawns through the
			// tank portal.
			Host.SetPrefab("Characters/Vehicle", go);
			go.SetActive(true);
		}
		return tank;
	}

	[Fact]
	public void SquadBoardsTheTankDrivesOverAnEnemyGetsOutAndTheTankExplodes()
	{
		// Setting the EnteredTank key before the scene is built.
		PlayerPrefs.SetInt("EnteredTank", 1);
		BuildScene();
		GameObject ninja = Ninja(0, new Vector3(0, 0, -4));
		VehicleControl tank = Tank(new Vector3(0, 0, 6));
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 20), false);
		soldier.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		soldier.m_MaxHealth = 100;
		// Unlimited stopping distance for both enemies.
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		Enemy gunner = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(10, 0, 8), false);
		gunner.StoppingDistance = Enemy.Distance.Unlimited;
		gunner.gameObject.SetActive(true);
		tank.gameObject.SetActive(true);
		ItemManager.Instance.CreateMissionStoreItems();
		MissionItem medKit = ItemManager.Instance.GetSideArmByName("Med Kit");
		medKit.numUses = 1;
		Mission().sideArms.Add(medKit);
		AbilityBars(0, 1);
		cam.transform.position = new Vector3(0, 30, -34);
		cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -30, 30));
		CombatManager combat = StartCombat();

		// Tapping the tank's trigger and stepping 90 times boards the squad: the ninja is
		// deactivated, and the combat manager reports this tank as the current one.
		Tap(tank.m_TriggerObject);
		Host.Step(90);
		Assert.True(tank.InVehicle());
		Assert.False(ninja.activeSelf);
		Assert.Same(tank.gameObject, combat.getCurrentTank());
		Tap(gunner.gameObject);
		Host.Step(45);
		Assert.Same(gunner.gameObject, tank.currentTarget);
		Assert.True(gunner.CheckHealth() < 100);

		// The Med Kit used from inside heals the tank; the members inside are untouched.
		tank.SendMessage("TakeDamage", 150);
		Drag(GameObject.Find("SideArm0"), tank.transform.position + new Vector3(4, 0, 0));
		Host.Step(150);
		Assert.Equal(0, medKit.numUses);
		Assert.Equal(300, Get<float>(tank, "m_Health"));

		// The squad is sent to z 22, the tank moves past z 15, and driving over the soldier at z
		// 20 takes it to half health or below.
		ninja.GetComponent<AstarAI>().DetermineTargetFormation(new Vector3(0, 0, 22));
		Host.Step(180);
		Assert.True(tank.transform.position.z > 15);
		Assert.True(soldier.CheckHealth() <= 50);

		// Two taps on the trigger get the squad out, and the ninja is active again.
		Tap(tank.m_TriggerObject);
		Tap(tank.m_TriggerObject);
		Assert.False(tank.InVehicle());
		Assert.True(ninja.activeSelf);
		// 400 is more than the 300 maximum health. The tank == null check relies on Unity's
		// equality, which treats a destroyed object as null.
		tank.SendMessage("TakeDamage", 400);
		Host.Step(2);
		Assert.True(tank == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyTankPatrolsAggroesFiresAndLeavesADrivableWreck()
	{
		BuildScene();
		EnemyHud();
		// The ninja starts at z 80, out of the enemy's reach, so at first the tank neither moves
		// nor attacks.
		GameObject ninja = Ninja(0, new Vector3(0, 0, 80));
		Tank(Vector3.zero, false);
		VehicleEnemy tank = EnemyTank(true);
		GameObject go = tank.gameObject;
		VehiclePatrol patrol = go.GetComponent<VehiclePatrol>();
		patrol.patrolPathParent = new GameObject("Route");
		new GameObject("Node A").transform.parent = patrol.patrolPathParent.transform;
		new GameObject("Node B").transform.parent = patrol.patrolPathParent.transform;
		patrol.patrolPathParent.transform.GetChild(0).position = new Vector3(0, 0, 10);
		patrol.patrolPathParent.transform.GetChild(1).position = new Vector3(0, 0, 20);
		go.SetActive(true);
		CombatManager combat = StartCombat();
		combat.AddEnemy(go);
		Host.Step(30);
		Assert.Equal(Vector3.zero, go.transform.position);

		// After startPatrol, the tank heads for the nodes at z 10 and z 20.
		go.SendMessage("startPatrol", true);
		Host.Step(60);
		Assert.True(go.transform.position.z > 5);
		Assert.False(tank.IsAttacking());

		// Moving the ninja to z 40 brings it close enough for the tank to attack, join the combat
		// manager's attacker list and wound the ninja.
		ninja.transform.position = new Vector3(0, 0, 40);
		Host.Step(150);
		Assert.True(tank.IsAttacking());
		Assert.Contains(go, combat.attackerList);
		Assert.True(Get<float>(ninja.GetComponent<Player>(), "m_Health") < 100);

		// A grenade lands in the same frame as the killing shot.
		go.SendMessage("TakeDamage", 250);
		go.SendMessage("TakeGrenadeDamage", 50f);
		Host.Step(2);
		Assert.True(tank == null);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Antimatter)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(VehicleControl)));
		Assert.Empty(combat.lvlEnemyContainer);
		Assert.Empty(Host.Errors);
	}

	/// <summary>A fallen prison opens its linked tank portal; the tank drops in and the portal closes.</summary>
	[Fact]
	public void FallenPrisonDropsATankThroughItsPortal()
	{
		BuildScene();
		EnemyHud();
		Ninja(0, new Vector3(0, 0, -60));
		Tank(Vector3.zero, false);
		EnemyTank(false);
		GameObject portalGo = new GameObject("Tank Portal");
		portalGo.transform.position = new Vector3(20, 0, 20);
		new GameObject("EnterPoint").transform.parent = portalGo.transform;
		// The enter point sits 8 units behind the portal: (20, 0, 20) + (0, 0, -8) = (20, 0, 12),
		// the tank's expected final ground position.
		portalGo.transform.GetChild(0).localPosition = new Vector3(0, 0, -8);
		portalGo.SetActive(false);
		PortalTank drop = portalGo.AddComponent<PortalTank>();
		drop.m_Portal = new GameObject("Portal FX");
		drop.m_PortalSpawn = Make<Animation>("Spawn", portalGo);
		drop.portalAnimObject = new GameObject("Portal Anim");
		drop.portalAnim = drop.portalAnimObject.AddComponent<Animation>();
		drop.enterSFX = portalGo.AddComponent<AudioSource>();
		// 300 replaces the enemy tank's own 200 health on spawn.
		drop.spawnedEnemyHealth = 300;
		portalGo.SetActive(true);
		GameObject prisonGo = Inactive("Prison");
		TowerObject prison = prisonGo.AddComponent<TowerObject>();
		prison.isPrison = true;
		PrisonEvents events = prisonGo.AddComponent<PrisonEvents>();
		events.generators = new List<GameObject>();
		events.pilons = new List<GameObject>();
		events.blocker = new List<GameObject>();
		events.m_Explosions = new GameObject[0];
		events.additionalEvent = portalGo;
		prisonGo.SetActive(true);
		CombatManager combat = StartCombat();
		// The portal is activated above, yet it is inactive once combat starts, and it stays so
		// until the prison falls.
		Assert.False(portalGo.activeSelf);

		// 1000 damage destroys the prison, which opens its additionalEvent, the portal.
		prison.SendMessage("TakeDamage", 1000f);
		Host.Step(45);
		Assert.True(prisonGo == null);
		Assert.True(portalGo.activeSelf);
		VehicleEnemy tank = (VehicleEnemy)UnityEngine.Object.FindObjectsOfType(typeof(VehicleEnemy))[0];
		Assert.Equal(300, Get<float>(tank, "m_Health"));
		// portal stays true while the tank drops in and turns false after 150 more steps, when the
		// portal effect has been destroyed.
		Assert.True(tank.portal);
		Host.Step(150);
		Assert.False(tank.portal);
		Assert.Equal(new Vector3(20, 0, 12), new Vector3(tank.transform.position.x, 0, tank.transform.position.z));
		Assert.True(drop.m_Portal == null);
		Assert.Empty(Host.Errors);
	}
}
