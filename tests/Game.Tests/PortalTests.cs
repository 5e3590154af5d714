/*
 * Scene-level tests of the portal components, where each test builds the objects inactive, fills
 * their fields by hand, then activates them. Unity runs a component's startup code on activation,
 * so every reference has to be in place first. Each test then advances the clock with Host.Step
 * and checks the enemy list, score, health or destruction that results. Helpers such as
 * BuildScene, Ninja, Inactive, Make, Tap and StartCombat come from the MissionTest base, and Tower
 * builds the destructible buildings for the prison test. Every test ends by asserting that
 * Host.Errors is empty, so any error logged during the run fails it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Battle mode; stage portals and waves.
/// </summary>
public class PortalTests : MissionTest
{
	[Fact]
	public void BattleWaveComesThroughAPortalAndKillsScore()
	{
		BuildScene();
		HudScene();
		// Battle mode is switched on in the mission controller before the arena and its
		// BattleModeManager exist.
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().m_bBattleMode = true;
		// The post-battle panel is built as a prefab, and the game shows a clone of it, which is
		// why the results object is fetched again from the scene further down.
		GameObject panel = Host.CreatePrefab("PostBattlePanel");
		PostBattleManager results = panel.AddComponent<PostBattleManager>();
		results.m_GameCenter = Host.CreatePrefab("GameCenter");
		results.m_GameCenter.transform.parent = panel.transform;
		// Each label is created under the name of the PostBattleManager field it fills, and Set
		// stores it into that field by name, so a typo here leaves the field unset.
		foreach (string label in new[] { "_EnemiesKilled", "_Score", "_WavesCompleted", "_TotalTime", "_Deaths", "_DarkMatterGained", "_GoldGained" })
		{
			UILabel l = Host.CreatePrefab(label).AddComponent<UILabel>();
			l.transform.parent = panel.transform;
			Set(results, label, l);
		}
		Host.SetPrefab("HUD/PostBattlePanel", panel);
		Enemy prefab = EnemyPrefab<Enemy, EnemyPathing>("Characters/Alien Viking Enemy");
		GameObject ninja = Ninja(0, new Vector3(0, 0, -6), 50);
		// The portal stays inactive until every PortalBattle field is wired, then it is activated.
		GameObject portal = Inactive("Portal 1");
		portal.transform.position = new Vector3(0, 0, 10);
		PortalBattle battle = portal.AddComponent<PortalBattle>();
		battle.m_Portal = new GameObject("Portal FX");
		battle.m_Portal.transform.parent = portal.transform;
		battle.m_PortalSpawn = Make<Animation>("Spawn FX", portal);
		battle.m_EnterPoint = new GameObject("Enter").transform;
		// The enter point lies at z 4, between the portal at z 10 and the squad member at z -6.
		battle.m_EnterPoint.position = new Vector3(0, 0, 4);
		portal.SetActive(true);
		PortalWave waves = Make<PortalWave>("Portal Wave");
		waves.m_Portals = new GameObject[] { portal };
		waves.HitFXPrefab_1 = Host.CreatePrefab("Hearts");
		waves.HitFXPrefab_2 = Host.CreatePrefab("Heart");
		waves.HitAxeFX = Host.CreatePrefab("Axe");
		// CombatManager and BattleModeManager share one inactive object and are activated
		// together, so both start at the same moment.
		GameObject arena = Inactive("Combat Manager");
		CombatManager combat = arena.AddComponent<CombatManager>();
		BattleModeManager mode = arena.AddComponent<BattleModeManager>();
		arena.SetActive(true);
		Host.Step(2);

		// Two steps are enough for the portal wave to have put its first alien into the combat
		// manager's list.
		GameObject alien = combat.lvlEnemyContainer[0];
		Assert.Equal(10, alien.GetComponent<Enemy>().nPoints);
		Assert.Equal(100, alien.GetComponent<Enemy>().CheckHealth());
		Host.Step(20);
		// One tap on the alien, followed by 200 steps, must destroy it; the == null test relies on
		// Unity reporting a destroyed object as null.
		Tap(alien);
		Host.Step(200);
		Assert.True(alien == null);
		int kills = mode.totalKills;
		// Either one or two kills may have happened by now, so the expectations are scaled by the
		// kill count. Each kill is worth 10 score, 5 dark matter and 2 gold, so two kills give 20,
		// 10 and 4.
		Assert.InRange(kills, 1, 2);
		Assert.Equal(10 * kills, mode.nScore);
		Assert.Equal(5 * kills, mode.toRewardDarkMatter);
		Assert.Equal(2 * kills, mode.toRewardGold);

		// 500 damage kills the squad member, which pauses the battle mode and opens the revive
		// panel.
		ninja.SendMessage("TakeDamage", 500f);
		Host.Step();
		Assert.True(mode.m_bPaused);
		Click(GameObject.Find("RevivePanel").GetComponent<ReviveManager>(), "Decline");
		Host.Step();
		// Declining the revive opens the instantiated panel, whose labels must show the totals
		// scaled by kills, one wave and one death.
		results = GameObject.Find("PostBattlePanel(Clone)").GetComponent<PostBattleManager>();
		Assert.Equal((10 * kills).ToString(), results._Score.text);
		Assert.Equal(kills.ToString(), results._EnemiesKilled.text);
		Assert.Equal("1", results._WavesCompleted.text);
		Assert.Equal("1", results._Deaths.text);
		Assert.Equal((5 * kills).ToString(), results._DarkMatterGained.text);
		// The pending rewards are paid into ItemManager and toRewardDarkMatter drops to 0, so the
		// reward is handed over once rather than kept for a second payment.
		Assert.Equal(5 * kills, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(2 * kills, ItemManager.Instance.GetGold());
		Assert.Equal(0, mode.toRewardDarkMatter);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SquadEnteringTheTriggerOpensAPortalWhoseWavesComeAndThenItCloses()
	{
		BuildScene();
		EnemyPrefab<Enemy, EnemyPathing>("Characters/Alien Viking Enemy");
		// The squad member starts at z -20, outside the trigger, so no wave may start during the
		// first 30 steps.
		GameObject ninja = Ninja(0, new Vector3(0, 0, -20));
		CombatManager combat = StartCombat();
		GameObject portal = Inactive("Portal");
		portal.transform.position = new Vector3(0, 0, 10);
		new GameObject("EnterPoint").transform.parent = portal.transform;
		// EnterPoint is the named child at local z -4, which puts it at world z 6.
		portal.transform.FindChild("EnterPoint").localPosition = new Vector3(0, 0, -4);
		GameObject zone = Inactive("Trigger", portal);
		// The trigger box is centred at world z 0 with size 10 by 4 by 4, so it spans z -2 to 2
		// and x -5 to 5.
		zone.transform.localPosition = new Vector3(0, 0, -10);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.GetComponent<BoxCollider>().size = new Vector3(10, 4, 4);
		zone.AddComponent<Rigidbody>();
		zone.AddComponent<StageTrigger>();
		zone.SetActive(true);
		StagePortal stage = portal.AddComponent<StagePortal>();
		stage.isActive = true;
		stage.Era = StagePortal.EnemyEra.Viking;
		// There are two waves, indexed in parallel across every list: wave 0 has 2 aliens with 60
		// health, and wave 1 has 1 alien with 80 health.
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

		// Moving the squad member to the origin places it inside the trigger box, which opens the
		// portal.
		ninja.transform.position = new Vector3(0, 0, 0);
		Host.Step(2);
		Assert.Equal(2, combat.lvlEnemyContainer.Count);
		Assert.Equal(60, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step();
		// The loop iterates over a copy of the list because the damaged enemies are removed from
		// lvlEnemyContainer as they die.
		foreach (GameObject alien in combat.lvlEnemyContainer.ToArray())
		{
			alien.SendMessage("TakeDamage", 100);
		}
		Host.Step(150);
		// Once wave 0 is cleared, wave 1 brings its single alien with 80 health.
		Assert.Single(combat.lvlEnemyContainer);
		Assert.Equal(80, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step();
		combat.lvlEnemyContainer[0].SendMessage("TakeDamage", 100);
		Host.Step(150);
		Assert.Empty(combat.lvlEnemyContainer);
		// After the last wave is cleared, the portal object itself is destroyed.
		Assert.True(portal == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BarracksSendsAnEnemyEveryTenSecondsUpToFive()
	{
		BuildScene();
		EnemyPrefab<Enemy, EnemyPathing>("Characters/Ninja Enemy");
		// The squad member starts at the origin, inside the default-size trigger that sits at
		// world z 0.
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
		// startSpawning is already set, and the squad member is then moved far away to show that
		// spawning goes on without it.
		ninja.transform.position = new Vector3(0, 0, -300);

		Host.Step(305);
		Assert.Single(combat.lvlEnemyContainer);
		// Each barracks enemy takes its health from spawnedEnemyHealth, which is 70 here.
		Assert.Equal(70, combat.lvlEnemyContainer[0].GetComponent<Enemy>().CheckHealth());
		Host.Step(2100);
		// After 2100 more steps the count stands at five.
		Assert.Equal(5, combat.lvlEnemyContainer.Count);
		Assert.Empty(Host.Errors);
	}

	/// <summary>A building that falls to the squad's shots (TowerObject), with its rubble.</summary>
	static TowerObject Tower(string name, Vector3 pos, float health)
	{
		// The tower is returned inactive so the caller can set further fields, such as isPrison,
		// before activating it.
		GameObject go = Inactive(name);
		go.transform.position = pos;
		TowerObject tower = go.AddComponent<TowerObject>();
		tower.m_MaxHealth = health;
		// Both children are required, standing for the building before destruction (liveObjects)
		// and after it (destroyedObjects).
		tower.liveObjects = new GameObject("Standing");
		tower.liveObjects.transform.parent = go.transform;
		tower.destroyedObjects = new GameObject("Rubble");
		tower.destroyedObjects.transform.parent = go.transform;
		return tower;
	}

	/// <summary>The prison and the tesla machine.</summary>
	[Fact]
	public void ShieldedPrisonFallsOnlyAfterItsGeneratorAndFreesTheTeslaMachineThatATapPowersUp()
	{
		BuildScene();
		Ninja(0, new Vector3(0, 0, 6));
		StartCombat();
		TowerObject generator = Tower("Generator", new Vector3(10, 0, 0), 100);
		generator.gameObject.SetActive(true);
		GameObject pilon = new GameObject("Pilon");
		// The pilon's children are, in order, Sparks (0), Beam (1), Blast (2) and Shield (3);
		// Sparks and Blast start hidden, and Blast holds the MODifyer with its Animation.
		foreach (string part in new[] { "Sparks", "Beam", "Blast", "Shield" })
		{
			new GameObject(part).transform.parent = pilon.transform;
		}
		pilon.transform.GetChild(0).gameObject.SetActive(false);
		pilon.transform.GetChild(2).gameObject.SetActive(false);
		GameObject mod = new GameObject("MODifyer");
		mod.transform.parent = pilon.transform.GetChild(2);
		Make<Animation>("Animator", mod);
		GameObject machineGo = Inactive("Tesla Machine");
		machineGo.transform.position = new Vector3(0, 0, 20);
		machineGo.AddComponent<InputManager>();
		machineGo.AddComponent<AudioSource>();
		machineGo.AddComponent<BoxCollider>().isTrigger = true;
		machineGo.GetComponent<BoxCollider>().size = new Vector3(6, 4, 6);
		machineGo.AddComponent<Rigidbody>();
		// The tesla machine starts with its FX hidden and has a trigger collider and a Rigidbody.
		TeslaMachine machine = machineGo.AddComponent<TeslaMachine>();
		machine.teslaFX = new GameObject("Tesla FX");
		machine.teslaFX.SetActive(false);
		machineGo.SetActive(true);
		TowerObject prison = Tower("Prison", new Vector3(0, 0, 0), 200);
		prison.isPrison = true;
		PrisonEvents events = prison.gameObject.AddComponent<PrisonEvents>();
		events.shielded = true;
		// The prison is shielded and linked to one generator and one pilon, and the tesla machine
		// is its additionalEvent.
		events.generators = new List<GameObject> { generator.gameObject };
		events.pilons = new List<GameObject> { pilon };
		events.blocker = new List<GameObject>();
		events.m_Explosions = new GameObject[0];
		events.explosionSound = prison.gameObject.AddComponent<AudioSource>();
		events.additionalEvent = machineGo;
		prison.gameObject.SetActive(true);
		Host.Step();

		// While the generator stands, 500 damage is not enough to destroy the 200-health prison,
		// and tapping the still-linked tesla machine does not light its FX.
		prison.SendMessage("TakeDamage", 500f);
		Host.Step(30);
		Assert.False(prison.GetDestructionStatus());
		Tap(machineGo);
		Assert.False(machine.teslaFX.activeSelf);
		generator.SendMessage("TakeDamage", 500f);
		Host.Step(2);
		// Destroying the generator removes one of the pilon's four children.
		Assert.Equal(3, pilon.transform.childCount);
		prison.SendMessage("TakeDamage", 500f);
		Host.Step(30);
		Assert.True(prison == null);
		// Once the prison falls, the pilon is left with one child, which is now active, and the
		// tesla machine is no longer shielded.
		Assert.Equal(1, pilon.transform.childCount);
		Assert.True(pilon.transform.GetChild(0).gameObject.activeSelf);
		Assert.False(machine.shielded);

		// Only now does a tap, followed by 300 steps, activate the machine and show its FX.
		Tap(machineGo);
		Host.Step(300);
		Assert.True(machine.active);
		Assert.True(machine.teslaFX.activeSelf);
		Assert.Empty(Host.Errors);
	}

	/// <summary>The boss portal and the boss-intro camera (the level's camera sits on a rig).</summary>
	[Fact]
	public void BossIntroFlysTheCameraToThePortalTheBossSwipesTheSquadAndPlayResumes()
	{
		BuildScene();
		GameObject rig = new GameObject("Camera Rig");
		// The camera is parented to a rig placed at z 300, with a fixed local offset.
		rig.transform.position = new Vector3(0, 0, 300);
		cam.transform.parent = rig.transform;
		cam.transform.localPosition = new Vector3(434.5193f, 39.90018f, 121.6803f);
		cam.gameObject.AddComponent<CameraFollow>();
		cam.gameObject.AddComponent<CameraShake>();
		cam.gameObject.AddComponent<TerrainInput>();
		GameObject.FindGameObjectWithTag("HUDCamera").AddComponent<Camera>();
		PortalBoss portal = BossPortal();
		GameplayCutsceneCamera cutscene = cam.GetComponent<GameplayCutsceneCamera>();
		// Two squad members (0 and 3) are placed close together at x 414 and 411, near each other
		// and near the spot the assertions below check.
		GameObject ninja = Ninja(0, new Vector3(414, 0, 166));
		GameObject pirate = Ninja(3, new Vector3(411, 0, 166));
		portal.gameObject.SetActive(true);
		CombatManager combat = StartCombat();

		cutscene.PlayBossCutscene();
		// After 60 steps the intro has taken over: follow and the HUD camera are off, and the
		// portal's animation object is shown.
		Host.Step(60);
		Assert.False(cam.GetComponent<CameraFollow>().enabled);
		Assert.False(GameObject.FindGameObjectWithTag("HUDCamera").GetComponent<Camera>().enabled);
		Assert.True(portal.portalAnimObject.activeSelf);
		Host.Step(180);
		GameObject landed = GameObject.Find("Ninja Enemy Commander 2X(Clone)");
		// The boss clone has landed at ground height, and its swipe FX has blown back both squad
		// members.
		Assert.Equal(0, landed.transform.position.y);
		Assert.True(portal.m_SwipeFX.activeSelf);
		Assert.True(ninja.GetComponent<AstarAI>().GetBlownStatus());
		Assert.True(pirate.GetComponent<AstarAI>().GetBlownStatus());
		Host.Step(300);
		// 300 more steps end the intro, and both cameras are running again.
		Assert.True(cam.GetComponent<CameraFollow>().enabled);
		Assert.True(GameObject.FindGameObjectWithTag("HUDCamera").GetComponent<Camera>().enabled);
		Assert.Empty(Host.Errors);
	}
}
