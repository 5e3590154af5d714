/*
 * Builds the mission scene's objects in code for the combat and enemy tests, steps frames through
 * Host, and then checks health, targets, loot, recording and errors. MissionTest's builders share
 * the cam, squad and enemies fields, so BuildScene must run before the others. Squad members,
 * enemies, HUD bars and portals are added next, and StartCombat comes last because it wakes the
 * Combat Manager against whatever already stands. Most builders add components to an inactive
 * object, fill its fields and only then activate it. Input is simulated either by Tap, which aims
 * the main camera so the target lands at screen centre, or by Drag on a HUD bar, and most tests
 * end by asserting that Host.Errors is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The mission scene's part that every combat test needs: the camera, HUD camera, cursors, the
/// squad (AstarAI, Player, a gatling gun, a hit proxy), the "Enemies" container, the pickup
/// prefabs and the Combat Manager, built as the scene holds them.
/// </summary>
public abstract class MissionTest : GameTest
{
	/// <summary>
	/// The main camera, tagged MainCamera. Tap moves it and ScreenPoint reads its pose, so at any
	/// check its pose is whatever the last Tap or the test itself set.
	/// </summary>
	protected Camera cam;
	/// <summary>
	/// Parent of every squad member and of each member's hit proxy. Ninja places the proxies beside
	/// the members rather than under them.
	/// </summary>
	protected GameObject squad;
	/// <summary>
	/// Parent of enemies spawned with inScene true. Enemies built as prefabs (inScene false) stay
	/// at the scene root.
	/// </summary>
	protected GameObject enemies;

	/// <summary>
	/// Registers the two pickup prefabs at their Resources paths before anything else exists, so
	/// drops made later in a test can load them. It then lays out the tagged objects later helpers
	/// look up.
	/// </summary>
	protected void BuildScene()
	{
		// Antimatter pickups also carry ResourcePickup. Gold coins carry only GoldCoin, plus the
		// Pickup and trigger collider that PickupPrefab adds to both.
		Host.SetPrefab("Pickups/Pickup_Antimatter", PickupPrefab("Pickup_Antimatter", typeof(Antimatter), typeof(ResourcePickup)));
		Host.SetPrefab("Pickups/Pickup_GoldCoin", PickupPrefab("Pickup_GoldCoin", typeof(GoldCoin)));
		// The returned string is discarded. The call is made only to read GameManager.Instance
		// before the camera and tagged objects below exist.
		GameManager.Instance.ToString();
		// Later code finds these objects by tag: HudScene and AbilityBars reach the HUD camera
		// through FindGameObjectWithTag("HUDCamera").
		cam = Make<Camera>("Main Camera");
		cam.gameObject.tag = "MainCamera";
		new GameObject("HUD Camera").tag = "HUDCamera";
		new GameObject("Attack Cursor").tag = "AttackCursor";
		new GameObject("Move Cursor").tag = "MoveCursor";
		new GameObject("Player Target");
		new GameObject("ObjManager");
		squad = new GameObject("Squad");
		enemies = new GameObject("Enemies");
	}

	/// <summary>
	/// Adds the given kinds in order, then Pickup and a SphereCollider set as a trigger. As a
	/// trigger, the pickup reports overlaps without blocking whoever walks into it.
	/// </summary>
	protected static GameObject PickupPrefab(string name, params System.Type[] kinds)
	{
		GameObject prefab = Host.CreatePrefab(name);
		foreach (System.Type kind in kinds)
		{
			prefab.AddComponent(kind);
		}
		prefab.AddComponent<Pickup>();
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		return prefab;
	}

	/// <summary>
	/// The mission HUD as the scene holds it (currency labels, popout anchor), the camera's follow
	/// and ground input, and the revive panel prefab.
	/// </summary>
	protected void HudScene()
	{
		// Both components go on cam, so HudScene needs BuildScene to have run first.
		cam.gameObject.AddComponent<CameraFollow>();
		cam.gameObject.AddComponent<TerrainInput>();
		GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
		// parentAnchor sits under the HUD camera. The HUD itself is built inactive so HUDManager
		// wakes only after its three labels exist and read "0".
		new GameObject("parentAnchor").transform.parent = hudCam.transform;
		GameObject hud = Inactive("HUD", hudCam);
		HUDManager manager = hud.AddComponent<HUDManager>();
		manager.dmLabel = Make<UILabel>("DM", hud);
		manager.goldLabel = Make<UILabel>("Gold", hud);
		manager.tgLabel = Make<UILabel>("TG", hud);
		manager.dmLabel.text = manager.goldLabel.text = manager.tgLabel.text = "0";
		hud.SetActive(true);
		// The revive panel is only registered as a prefab at HUD/RevivePanel; no instance is
		// placed in the scene.
		GameObject panel = Host.CreatePrefab("RevivePanel");
		panel.AddComponent<UIPanel>();
		panel.AddComponent<ReviveManager>();
		Host.SetPrefab("HUD/RevivePanel", panel);
	}

	/// <summary>The Combat Manager, woken once the scene around it stands.</summary>
	protected CombatManager StartCombat()
	{
		// Made after the squad and enemies so its start-up sees them. The two steps run that
		// start-up before the caller asserts, for example that enemy health was already scaled for
		// difficulty.
		CombatManager combat = Make<CombatManager>("Combat Manager");
		Host.Step(2);
		return combat;
	}

	/// <summary>A gun with its projectile prefab (laser with its animator) and muzzle.</summary>
	protected static GatlingGun Gun(GameObject holder, float damage)
	{
		// The projectile prefab's hierarchy is Laser, then MODifyer, then Animator, with an
		// Animation on the innermost object.
		GameObject proj = Host.CreatePrefab("Laser");
		GameObject mod = Host.CreatePrefab("MODifyer");
		mod.transform.parent = proj.transform;
		Host.CreatePrefab("Animator").AddComponent<Animation>().transform.parent = mod.transform;
		GameObject go = Inactive("Gun", holder);
		// The gun sits 1 unit above its holder's origin and its muzzle at the gun's own origin, so
		// shots leave from that height.
		go.transform.localPosition = new Vector3(0, 1, 0);
		GatlingGun gun = go.AddComponent<GatlingGun>();
		gun.weaponProjectile = proj;
		gun.muzzleJoint = new GameObject("Muzzle");
		gun.muzzleJoint.transform.parent = go.transform;
		gun.muzzleJoint.transform.localPosition = Vector3.zero;
		gun.gunShotAudio = go.AddComponent<AudioSource>();
		gun.hitEffect = Host.CreatePrefab("Hit");
		gun.hitEffect.AddComponent<Animation>();
		// Only damage varies per call. Fire rate 4, range 14, accuracy 1 and projectile speed 25
		// are shared by every gun built here.
		gun.damage = damage;
		gun.fireRate = 4;
		gun.range = 14;
		gun.accuracy = 1;
		gun.projectileSpeed = 25;
		go.SetActive(true);
		return gun;
	}

	/// <summary>A squad member: tagged Player for slot 0, else named "Ninja Companion N".</summary>
	protected GameObject Ninja(int slot, Vector3 pos, float damage = 10)
	{
		// Slot 0 becomes "Ninja", tagged Player; slot 2, for example, becomes "Ninja Companion 2",
		// tagged Companions.
		GameObject go = Inactive(slot == 0 ? "Ninja" : "Ninja Companion " + slot, squad);
		go.tag = slot == 0 ? "Player" : "Companions";
		go.transform.position = pos;
		go.AddComponent<Seeker>();
		go.AddComponent<RVOController>();
		AstarAI ai = go.AddComponent<AstarAI>();
		GameObject model = new GameObject("Ninja Model");
		model.transform.parent = go.transform;
		ai.anim = Make<Animation>("Mesh", model);
		ai.speedBuff = new GameObject("SpeedBuff");
		ai.speedBuff.transform.parent = go.transform;
		// Make puts Anim under a new Fx object. Going one parent up from Anim reaches Fx, and
		// assigning that parent moves Fx under SpeedBuff, giving SpeedBuff, then Fx, then Anim.
		Make<Animation>("Anim", new GameObject("Fx")).transform.parent.parent = ai.speedBuff.transform;
		ai.iceBlockFx = Host.CreatePrefab("Ice");
		ai.iceBreakFx = Host.CreatePrefab("IceBreak");
		ai.iceBlockLoop = Host.CreatePrefab("IceLoop");
		ai.transform_copy = Host.CreatePrefab("Copy").transform;
		Player player = go.AddComponent<Player>();
		player.slotID = slot;
		// The gun gets the damage argument, 10 unless given. Passing 0 builds a member whose shots
		// take no health.
		Gun(go, damage);
		// The hit proxy is a sibling under squad, not a child of the member. It copies the
		// member's tag and position, and its TriggerHelper's toAttach field points back to the
		// member.
		GameObject hit = Inactive("HitProxy", squad);
		hit.layer = 16;
		hit.tag = go.tag;
		hit.transform.position = pos;
		hit.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
		hit.AddComponent<InputManager>();
		Set(hit.AddComponent<TriggerHelper>(), "toAttach", go);
		// Activation comes last, so components on both objects wake with every field above already
		// set; Unity holds back Awake on inactive objects.
		go.SetActive(true);
		hit.SetActive(true);
		return go;
	}

	/// <summary>
	/// An enemy of kind T under "Enemies": pathing P, a touch and hit collider (EnemyInput) and,
	/// when given, a gun.
	/// </summary>
	protected T SpawnEnemy<T, P>(Vector3 pos, bool gun = true, bool inScene = true) where T : Component where P : Component
	{
		// The object is named after the component type, for example "EnemyGrenader". With inScene
		// false it gets no parent, as a prefab would have.
		GameObject go = Inactive(typeof(T).Name, inScene ? enemies : null);
		go.tag = "Enemies";
		go.transform.position = pos;
		go.AddComponent<Seeker>();
		go.AddComponent<RVOController>();
		go.AddComponent<P>();
		go.AddComponent<InputManager>();
		T enemy = go.AddComponent<T>();
		// The Touch child carries a 3×7×3 box raised 0.5 above the enemy's origin and EnemyInput,
		// on layer 15 and tagged Enemies like its parent. Touch is activated here, but the enemy
		// itself is left inactive.
		GameObject touch = Inactive("Touch", go);
		touch.layer = 15;
		touch.tag = "Enemies";
		touch.transform.localPosition = new Vector3(0, 0.5f, 0);
		touch.AddComponent<BoxCollider>().size = new Vector3(3, 7, 3);
		touch.AddComponent<EnemyInput>();
		touch.SetActive(true);
		// The specialised builders (Grenadier, Monkey, Commander) pass false. A gun added here
		// always has damage 10.
		if (gun)
		{
			Gun(go, 10);
		}
		// Returned still inactive: callers set fields such as drop rates or health and then
		// activate it themselves.
		return enemy;
	}

	/// <summary>
	/// The body the enemy kinds' prefabs carry: model (AR_Walk with its rig and mesh), shadow,
	/// health pivot, weapon mesh, effects, the HUD health bar prefab.
	/// </summary>
	protected static void Body(Enemy enemy)
	{
		// Registers HUD/EnemyHUD first; Commander later loads the bar again through that path for
		// its own HUD.
		EnemyHud();
		GameObject go = enemy.gameObject;
		GameObject model = new GameObject("AR_Walk");
		model.transform.parent = go.transform;
		model.AddComponent<TagScript>();
		model.AddComponent<Animation>();
		Make<SkinnedMeshRenderer>("Mesh", model);
		// rig_gp is created with root_jt already under it, then looked up by name and moved under
		// the model.
		new GameObject("root_jt").transform.parent = new GameObject("rig_gp").transform;
		GameObject.Find("rig_gp").transform.parent = model.transform;
		new GameObject("Shadow").transform.parent = go.transform;
		new GameObject("c_head_ct").transform.parent = go.transform;
		// The health pivot, weapon mesh and stun object become scene children of the enemy. The
		// slow, minimizer and coil effects are separate prefabs the enemy only holds references
		// to.
		enemy.m_HealthPivot = new GameObject("HealthPivot");
		enemy.m_HealthPivot.transform.parent = go.transform;
		enemy.weaponMesh = new GameObject("WeaponMesh").transform;
		enemy.weaponMesh.parent = go.transform;
		enemy.slowEffect = Host.CreatePrefab("Slow");
		enemy.minimizerEffect = Host.CreatePrefab("Min");
		enemy.coilFX = Host.CreatePrefab("Coil");
		enemy.stunFX = new GameObject("Stun");
		enemy.stunFX.transform.parent = go.transform;
	}

	/// <summary>
	/// Builds the health bar prefab: a UIFollowTarget root with a Progress Bar child holding a
	/// UISlider, registered at HUD/EnemyHUD.
	/// </summary>
	protected static void EnemyHud()
	{
		GameObject bar = Host.CreatePrefab("EnemyHUD");
		bar.AddComponent<UIFollowTarget>();
		Host.CreatePrefab("Progress Bar").AddComponent<UISlider>().transform.parent = bar.transform;
		Host.SetPrefab("HUD/EnemyHUD", bar);
	}

	/// <summary>An enemy prefab that Resources.Load(path) answers.</summary>
	protected T EnemyPrefab<T, P>(string path) where T : Component where P : Component
	{
		// Built at the origin with a gun and no scene parent, registered under path, and only then
		// activated. The component returned sits on that same registered object.
		T enemy = SpawnEnemy<T, P>(Vector3.zero, true, false);
		Host.SetPrefab(path, enemy.gameObject);
		enemy.gameObject.SetActive(true);
		return enemy;
	}

	/// <summary>A grenadier as its prefab holds it, with its grenade.</summary>
	protected EnemyGrenader Grenadier(Vector3 pos)
	{
		// gun is false. This builder sets the Hand attach point and the grenade prefab instead.
		EnemyGrenader grenadier = SpawnEnemy<EnemyGrenader, EnemyPathing>(pos, false);
		Body(grenadier);
		grenadier.m_GrenadeAttach = new GameObject("Hand");
		grenadier.m_GrenadeAttach.transform.parent = grenadier.transform;
		grenadier.m_GrenadePrefab = Host.CreatePrefab("Grenade");
		grenadier.m_GrenadePrefab.AddComponent<Grenade>();
		return grenadier;
	}

	/// <summary>A robot monkey as its prefab holds it (laser eyes unless told otherwise).</summary>
	protected EnemyMonkey Monkey(Vector3 pos)
	{
		// Builds its own body instead of calling Body. The model is RB_Idle, the joint group and
		// head child have other names, and an attack point takes the place of the weapon mesh.
		EnemyMonkey monkey = SpawnEnemy<EnemyMonkey, MonkeyPathing>(pos, false);
		GameObject go = monkey.gameObject;
		GameObject model = new GameObject("RB_Idle");
		model.transform.parent = go.transform;
		model.AddComponent<TagScript>();
		model.AddComponent<Animation>();
		Make<SkinnedMeshRenderer>("Mesh", model);
		new GameObject("root_jt").transform.parent = new GameObject("jionts_gp").transform;
		GameObject.Find("jionts_gp").transform.parent = model.transform;
		new GameObject("Shadow").transform.parent = go.transform;
		new GameObject("c_jaw_jt").transform.parent = go.transform;
		monkey.m_HealthPivot = new GameObject("HealthPivot");
		monkey.m_HealthPivot.transform.parent = go.transform;
		monkey.m_AttackPoint = new GameObject("Eyes").transform;
		monkey.m_AttackPoint.parent = go.transform;
		// The eyes sit 2 units up. The laser-eye effect prefab below carries EyeLaser, a muzzle
		// animation and a hit effect with its own animation.
		monkey.m_AttackPoint.localPosition = new Vector3(0, 2, 0);
		monkey.slowEffect = Host.CreatePrefab("Slow");
		monkey.minimizerEffect = Host.CreatePrefab("Min");
		monkey.coilFX = Host.CreatePrefab("Coil");
		monkey.stunFX = new GameObject("Stun");
		monkey.m_GrenadePrefab = Host.CreatePrefab("Grenade");
		monkey.m_GrenadePrefab.AddComponent<Grenade>();
		monkey.laserEyeEffect = Host.CreatePrefab("LaserEyes");
		EyeLaser laser = monkey.laserEyeEffect.AddComponent<EyeLaser>();
		Host.CreatePrefab("Muzzle").AddComponent<Animation>().transform.parent = laser.transform;
		laser.hitEffect = Host.CreatePrefab("LaserHit");
		laser.hitEffect.AddComponent<Animation>();
		monkey.gunAudio = go.AddComponent<AudioSource>();
		// The laser-eye kind is set explicitly, with 100 max health and laser damage 2. The
		// tapped-monkey test expects the squad member's health to end between 1 and 99 under this
		// setup.
		monkey.monkeyType = EnemyMonkey.MonkeyType.LaserEyes;
		monkey.m_MaxHealth = 100;
		monkey.laserDamage = 2;
		// Here EnemyHud runs last, whereas Body runs it first. Either way HUD/EnemyHUD is
		// registered before the caller activates the monkey.
		EnemyHud();
		return monkey;
	}

	/// <summary>
	/// The HUD's ability bars (AbilityPanel, a collider for each of slots bars) and the side-arm bar
	/// (SideArmManager, with sideArmSlots slots), laid out where the HUD camera with its UI camera sees
	/// them, out of the world; the targeting marker (AOE, Line) and the ground (layer 8) it lands on,
	/// which the shots (layer 14) pass, as the project's collision matrix has it.
	/// </summary>
	protected AbilityUseHandler AbilityBars(int slots, int sideArmSlots = 0)
	{
		GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
		Camera hud = hudCam.GetComponent<Camera>() ?? hudCam.AddComponent<Camera>();
		// Placing the HUD camera 1000 units below the origin keeps the bars and slot colliders far
		// from the world the main camera and ground occupy.
		hud.transform.position = new Vector3(0, -1000, 0);
		Host.SetProjection(hud, true, 1);
		hudCam.AddComponent<UICamera>();
		GameObject panel = Child("AbilityPanel", hudCam);
		for (int i = 0; i < slots; i++)
		{
			// Bars sit at x = i*0.5 - 1, y -0.8, z 5: bar 0 at x -1, bar 1 at -0.5. Drag converts
			// these local positions to screen points.
			GameObject bar = Child("Ability" + i, panel, new Vector3(i * 0.5f - 1, -0.8f, 5));
			bar.AddComponent<UIPanel>();
			bar.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1);
			bar.AddComponent<AbilityHandler>();
		}
		GameObject sideArmBar = Inactive("SideArms", hudCam);
		Child("Store", sideArmBar);
		SideArmManager sideArms = sideArmBar.AddComponent<SideArmManager>();
		sideArms.container = Child<UIGrid>("Grid", sideArmBar).transform;
		// The array length is sideArmSlots, so with the default 0 the side-arm bar exists but
		// holds no slot handlers.
		sideArms.sideArmSlots = new AbilityHandler[sideArmSlots];
		for (int i = 0; i < sideArmSlots; i++)
		{
			// Side-arm slots go directly under the HUD camera at x = i*0.5 + 0.5 (0.5, 1.0, and so
			// on), to the right of the ability bars.
			GameObject slot = Child("SideArm" + i, hudCam, new Vector3(i * 0.5f + 0.5f, -0.8f, 5));
			slot.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1);
			Child<UILabel>("Uses", slot);
			sideArms.sideArmSlots[i] = slot.AddComponent<AbilityHandler>();
		}
		sideArmBar.SetActive(true);
		GameObject ground = new GameObject("Ground");
		ground.layer = 8;
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
		// Ground (layer 8) and shots (layer 14) ignore each other, so shots pass through the
		// ground box. The box's top face, at y 0 (centre -0.5, height 1), is what the marker's
		// casts land on.
		Host.IgnoreLayerCollision(8, 14);
		GameObject marker = Inactive("AbilityMarker");
		GameObject aoe = Child("AOE", marker);
		// Layer 2 is Unity's built-in Ignore Raycast layer, so the AOE trigger stays out of
		// raycasts.
		aoe.layer = 2;
		aoe.AddComponent<SphereCollider>().isTrigger = true;
		Child<Projector>("Projector", aoe);
		Child("Line", marker);
		AbilityUseHandler use = marker.AddComponent<AbilityUseHandler>();
		// 1 << 8 is 256, a mask holding only layer 8, the ground.
		use.myLayerMask = 1 << 8;
		// Activated last so AbilityUseHandler wakes with its AOE and Line children already
		// present.
		marker.SetActive(true);
		return use;
	}

	/// <summary>The player presses the bar (seen by the HUD camera's 1-high orthographic view), holds it, drags it
	/// over the ground at target and lets go; or, not moved, lets go where it pressed.</summary>
	protected void Drag(GameObject bar, Vector3 target, bool moved = true)
	{
		// The bar's localPosition is read as HUD-view coordinates, where x spans -1.5..1.5 and y
		// spans -1..1 across the screen. For bar 0 at (-1, -0.8): x = (-1/1.5 + 1)/2 ≈ 0.167 of
		// the width, and y = (-0.8 + 1)/2 = 0.1 of the height.
		Vector3 at = bar.transform.localPosition;
		Vector3 from = new Vector3((at.x / 1.5f + 1) / 2 * Screen.width, (at.y + 1) / 2 * Screen.height, 0);
		// With moved false, from and to are the same point, so the press and the release both
		// happen on the bar itself.
		Vector3 to = moved ? ScreenPoint(target) : from;
		// The press gets one step, the held move gets two and the release gets two, so each phase
		// of the drag is seen in its own frames.
		Host.SetMouse(from, true);
		Host.Step();
		Host.SetMouse(to, true);
		Host.Step(2);
		Host.SetMouse(to, false);
		Host.Step(2);
	}

	/// <summary>
	/// The boss intro as the level holds it: the cutscene camera on the main camera with its letterbox
	/// UI, the boss prefab, and the boss portal, inactive until the caller wakes it.
	/// </summary>
	protected PortalBoss BossPortal()
	{
		GameObject ui = new GameObject("CutsceneUI");
		GameObject letterbox = Child("LetterBoxPanel", Child("Camera", ui));
		Make<UIFilledSprite>("Top", letterbox);
		Make<UIFilledSprite>("Bottom", letterbox);
		cam.gameObject.AddComponent<GameplayCutsceneCamera>().CutsceneUI = ui;
		GameObject boss = Host.CreatePrefab("Ninja Enemy Commander 2X");
		Host.CreatePrefab("AR_Walk").AddComponent<Animation>().transform.parent = boss.transform;
		Host.SetPrefab("Characters/Ninja Enemy Commander 2X", boss);
		GameObject portalGo = Inactive("Portal Boss");
		PortalBoss portal = portalGo.AddComponent<PortalBoss>();
		portal.m_Portal = new GameObject("Portal FX");
		portal.m_Portal.transform.position = new Vector3(180, 6, 195);
		portal.m_PortalSpawn = Make<Animation>("Spawn", portalGo);
		portal.m_SwipeFX = new GameObject("Swipe FX");
		portal.m_SwipeFX.SetActive(false);
		portal.portalAnimObject = new GameObject("Portal Anim");
		portal.portalAnimObject.AddComponent<AudioSource>();
		portal.portalAnim = portal.portalAnimObject.AddComponent<Animation>();
		portal.enterSFX = portal.closeSFX = portal.bossSFX = portal.bossSFX2 = portalGo.AddComponent<AudioSource>();
		return portal;
	}

	/// <summary>Where the main camera (perspective, 60 degrees high) shows a world point on screen.</summary>
	protected Vector3 ScreenPoint(Vector3 world)
	{
		// p is the offset from the camera in camera axes. At depth p.z a 60-degree view is
		// tan(30°)·p.z half-high and that times the aspect ratio half-wide, and both spans are
		// scaled to pixels. With the camera at (0,30,-20) facing (0,-30,30), a monkey at (0,0,10)
		// lies on the forward axis, so p ≈ (0,0,42.4) and it maps to screen centre.
		Vector3 p = cam.transform.InverseTransformDirection(world - cam.transform.position);
		float tan = (float)System.Math.Tan(System.Math.PI / 6) * p.z;
		return new Vector3((p.x / (tan * Screen.width / Screen.height) + 1) / 2 * Screen.width, (p.y / tan + 1) / 2 * Screen.height, 0);
	}

	/// <summary>The player taps the object on screen: a click through the main camera.</summary>
	protected void Tap(GameObject target)
	{
		// The aim point is 2 units above the target's origin. The camera is put 30 up and 30 back
		// along z, looking at that point, so the point projects to screen centre, where the press
		// happens.
		Vector3 aim = target.transform.position + new Vector3(0, 2, 0);
		cam.transform.position = aim + new Vector3(0, 30, -30);
		cam.transform.rotation = Quaternion.LookRotation(aim - cam.transform.position);
		Host.SetMouse(new Vector3(Screen.width / 2, Screen.height / 2, 0), true);
		Host.Step();
		// After one step pressed at the centre, the release is reported at the screen origin, and
		// one more step runs.
		Host.SetMouse(Vector3.zero, false);
		Host.Step();
	}
}

/// <summary>
/// Squad combat.
/// </summary>
public class CombatTests : MissionTest
{
	/// <summary>
	/// The leader's shots do 25 damage. Magnet is on and rewards are doubled before the first tap.
	/// </summary>
	[Fact]
	public void TappedEnemyIsShotDeadAndDropsLootTheSquadPicksUp()
	{
		BuildScene();
		GameObject ninja = Ninja(0, new Vector3(0, 0, 0), 25);
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 10), false);
		soldier.darkMatterDropRate = 2;
		soldier.darkMatterValue = 5;
		soldier.goldDropRate = 1;
		soldier.goldValue = 10;
		soldier.gameObject.SetActive(true);
		PlayerPrefs.SetInt("Magnet", 1);
		CombatManager combat = StartCombat();
		combat.EnableDoubleRewards();

		Tap(soldier.gameObject);
		// The tap alone, before any further step, puts the soldier in targetArray.
		Assert.Contains(soldier.gameObject, combat.targetArray);
		Host.Step(60);
		Assert.Empty(Host.Errors);
		// After 60 steps the pathing component reports the soldier dead; its removal is checked
		// later.
		Assert.True(soldier.GetComponent<EnemyPathing>().GetDeathStatus());
		Host.Step(300);
		// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
		// that the soldier was destroyed.
		Assert.True(soldier == null);
		Assert.Empty(combat.lvlEnemyContainer);
		Host.Step(450);
		// Two dark matter drops of 5 and one gold drop of 10 each total 10. The expected 20 for
		// each matches those totals doubled by EnableDoubleRewards.
		Assert.Equal(20, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(20, ItemManager.Instance.GetGold());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LootWithoutTheMagnetWaitsToBeWalkedToOrExpires()
	{
		BuildScene();
		// The ninja starts 50 units from the soldier at z 10, out of reach of anything it drops.
		GameObject ninja = Ninja(0, new Vector3(0, 0, -40));
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 10), false);
		soldier.darkMatterDropRate = 2;
		soldier.darkMatterValue = 5;
		soldier.gameObject.SetActive(true);
		StartCombat();
		// Sending 500 damage as a message kills the soldier without any shot being fired.
		soldier.SendMessage("TakeDamage", 500);
		Host.Step(150);
		// After 150 steps nothing has been collected, since the Magnet preference is not set in
		// this test.
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Antimatter matter = (Antimatter)UnityEngine.Object.FindObjectsOfType(typeof(Antimatter))[0];

		// Moves the ninja onto the first Antimatter found. The other drop may also lie within
		// reach, so either 5 or 10 is accepted.
		ninja.transform.position = matter.transform.position;
		Host.Step();
		int got = ItemManager.Instance.GetDarkMatter();
		Assert.True(got == 5 || got == 10);
		// The collected pickup is deactivated at once.
		Assert.False(matter.gameObject.activeSelf);
		ninja.transform.position = new Vector3(0, 0, -40);
		// After 240 steps away from the loot, no Antimatter remains and the total has not changed
		// from what was collected.
		Host.Step(240);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Antimatter)));
		Assert.Equal(got, ItemManager.Instance.GetDarkMatter());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HardEnemyShootsASquadMemberDownUnlessPaused()
	{
		// Difficulty 2 is set before anything is built, so StartCombat's setup already reflects
		// it: health 200 and damage 20.
		PlayerPrefs.SetInt("Difficulty", 2);
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		// This soldier keeps its gun and faces -z toward the ninja 12 units away, inside the gun's
		// range of 14.
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 12));
		soldier.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		soldier.gameObject.SetActive(true);
		CombatManager combat = StartCombat();
		Assert.Equal(200, soldier.CheckHealth());
		Assert.Equal(20, soldier.damage);

		// With enemies toggled off, the ninja keeps 100 health across 150 steps.
		combat.ToggleEnemies(false);
		Host.Step(150);
		Assert.Equal(100, Get<float>(ninja.GetComponent<Player>(), "m_Health"));

		combat.ToggleEnemies(true);
		Host.Step(600);
		Assert.True(ninja.GetComponent<AstarAI>().GetDeathStatus());
		// After the squad member's death the player array is empty and the soldier is still listed
		// in attackerList.
		Assert.Empty(combat.GetPlayerArray());
		Assert.Contains(soldier.gameObject, combat.attackerList);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EquippedPlasmaBeamBurnsTheTappedEnemyDown()
	{
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		// A WeaponSlot-tagged object 1 unit up under the ninja, next to the beam that AttachWeapon
		// is given below.
		GameObject slot = new GameObject("WeaponSlot");
		slot.tag = "WeaponSlot";
		slot.transform.parent = ninja.transform;
		slot.transform.localPosition = new Vector3(0, 1, 0);
		GameObject go = Inactive("PlasmaBeam");
		PlasmaBeam beam = go.AddComponent<PlasmaBeam>();
		beam.muzzleJoint = new GameObject("Muzzle");
		beam.muzzleJoint.transform.parent = go.transform;
		beam.muzzleFlashAnim = Make<Animation>("Flash", go);
		beam.hitEffect = Host.CreatePrefab("PlasmaHit");
		Animation hitAnim = Host.CreatePrefab("Anim").AddComponent<Animation>();
		hitAnim.transform.parent = beam.hitEffect.transform;
		// The flash animation gets clips named MuzzleStart, MuzzleLoop and MuzzleEnd, and the hit
		// animation gets HitStart, HitLoop and HitEnd.
		foreach (string clip in new[] { "Start", "Loop", "End" })
		{
			beam.muzzleFlashAnim.AddClip(new AnimationClip(), "Muzzle" + clip);
			hitAnim.AddClip(new AnimationClip(), "Hit" + clip);
		}
		beam.lineRenderGroup = new[] { Make<LineRenderer>("Line 1", go), Make<LineRenderer>("Line 2", go), Make<LineRenderer>("Line 3", go) };
		beam.m_PlasmaBeamEffect = go.AddComponent<AudioSource>();
		// The beam takes its weaponInfo from the "Plasma Beam" entry; after StartCombat the beam's
		// damage is expected to equal that entry's damage.
		beam.weaponInfo = ItemManager.Instance.GetWeaponByName("Plasma Beam");
		go.SetActive(true);
		ninja.GetComponent<Player>().AttachWeapon(beam);
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 7), false);
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		StartCombat();
		Assert.Equal(beam.weaponInfo.damage, beam.damage);

		Tap(soldier.gameObject);
		Host.Step(15);
		Assert.True(beam.IsFiring());
		Assert.True(beam.lineRenderGroup[0].enabled);
		// Fifteen steps after the tap, the soldier's 100 health has dropped by exactly one damage
		// value.
		Assert.Equal(100 - beam.weaponInfo.damage, soldier.CheckHealth());
		Host.Step(300);
		Assert.True(soldier == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CompanionsLaserRifleFromTheStoreHitsTheSameTarget()
	{
		BuildScene();
		// The leader's gun does 0 damage, so any health the soldier loses comes from the
		// companion.
		GameObject leader = Ninja(0, Vector3.zero, 0);
		GameObject companion = Ninja(1, new Vector3(3, 0, 0));
		GameObject go = Inactive("LaserRifle");
		LaserRifle rifle = go.AddComponent<LaserRifle>();
		// The rifle reuses the projectile and hit effect prefabs of the gatling gun Ninja gave the
		// companion.
		GatlingGun old = companion.GetComponentInChildren<GatlingGun>();
		rifle.weaponProjectile = old.weaponProjectile;
		rifle.hitEffect = old.hitEffect;
		rifle.muzzleJoint = new GameObject("Muzzle");
		rifle.muzzleJoint.transform.parent = go.transform;
		rifle.weaponInfo = ItemManager.Instance.GetWeaponByName("Laser Rifle");
		go.SetActive(true);
		companion.GetComponent<Player>().AttachWeapon(rifle);
		go.transform.parent = companion.transform;
		go.transform.localPosition = new Vector3(0, 1, 0);
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(2, 0, 6), false);
		// With 1000 health the soldier survives both 150-step windows, so each loss can be
		// measured.
		soldier.m_MaxHealth = 1000;
		soldier.StoppingDistance = Enemy.Distance.Unlimited;
		soldier.gameObject.SetActive(true);
		StartCombat();
		Assert.Equal(rifle.weaponInfo.damage, rifle.damage);
		Assert.Equal(0.7f, rifle.accuracy);

		Tap(soldier.gameObject);
		// One tap sets m_Target on both squad members.
		Assert.Same(soldier.gameObject, Get<GameObject>(companion.GetComponent<Player>(), "m_Target"));
		Assert.Same(soldier.gameObject, Get<GameObject>(leader.GetComponent<Player>(), "m_Target"));
		Host.Step(150);
		float lost = 1000 - soldier.CheckHealth();
		// The loss must be positive and a whole multiple of the rifle's damage: with damage d,
		// three hits lose 3d.
		Assert.True(lost > 0 && lost % rifle.weaponInfo.damage == 0);

		// The companion takes the store's pistol instead: its shots fly to the target and hurt it.
		Pistol pistol = Inactive("Pistol", companion).AddComponent<Pistol>();
		pistol.weaponProjectile = Host.CreatePrefab("Bullet");
		pistol.weaponProjectile.AddComponent<Rigidbody>();
		pistol.weaponProjectile.AddComponent<SphereCollider>().isTrigger = true;
		pistol.weaponInfo = ItemManager.Instance.GetWeaponByName("Pistol");
		Wire(pistol).transform.localPosition = new Vector3(0, 1, 0);
		pistol.gameObject.SetActive(true);
		companion.GetComponent<Player>().AttachWeapon(pistol);
		// Fifteen steps pass after the switch before the baseline is read; the next 150-step
		// window is then measured against the pistol's damage.
		Host.Step(15);
		float health = soldier.CheckHealth();
		Host.Step(150);
		lost = health - soldier.CheckHealth();
		Assert.True(lost > 0 && lost % pistol.weaponInfo.damage == 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LeadersBlackHoleDraggedOntoAMonkeyPullsItInButATapUsesNothing()
	{
		BuildScene();
		Ninja(0, new Vector3(0, 0, -30));
		EnemyMonkey monkey = Monkey(new Vector3(0, 0, 10));
		monkey.gameObject.SetActive(true);
		AbilityUseHandler marker = AbilityBars(1);
		MissionController con = Mission();
		// TG101 is added to the mission's abilities, and OnLevelWasLoaded is sent by hand with 1,
		// before StartCombat.
		con.abilities.Add(ItemManager.Instance.GetAbilityByID("TG101"));
		con.SendMessage("OnLevelWasLoaded", 1);
		StartCombat();
		GameObject bar = GameObject.Find("Ability0");
		// This pose puts the monkey exactly on the camera's forward axis, so ScreenPoint maps it
		// to screen centre.
		cam.transform.position = new Vector3(0, 30, -20);
		cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -30, 30));

		// An unmoved drag presses and releases on the bar. Thirty steps later no black hole has
		// hit the monkey.
		Drag(bar, monkey.transform.position, false);
		Host.Step(30);
		Assert.False(Get<bool>(monkey, "blackHole"));
		Drag(bar, monkey.transform.position);
		// Checked right after the drag's steps: the monkey is caught, the marker is idle again and
		// its AOE is back at the origin.
		Assert.True(Get<bool>(monkey, "blackHole"));
		Assert.False(marker.isUsingAbility);
		Assert.Equal(Vector3.zero, marker.transform.Find("AOE").position);
		Host.Step(60);
		// Sixty steps later the monkey is destroyed and an object named BlackHole remains in the
		// scene.
		Assert.True(monkey == null);
		Assert.NotNull(GameObject.Find("BlackHole"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TapsAreIgnoredWhilePausedAndOnDeadOrFarEnemies()
	{
		BuildScene();
		Ninja(0, Vector3.zero);
		// The near soldier is 12 units away and the far one 120.
		Enemy near = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 12), false);
		near.gameObject.SetActive(true);
		Enemy far = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 120), false);
		far.gameObject.SetActive(true);
		CombatManager combat = StartCombat();

		// The pause flag is set directly on the manager, not through any input.
		combat.m_bPaused = true;
		Tap(near.gameObject);
		Assert.Empty(combat.targetArray);
		combat.m_bPaused = false;
		Tap(far.gameObject);
		Assert.Empty(combat.targetArray);
		// The near soldier is killed by a message before it is tapped.
		near.SendMessage("TakeDamage", 500);
		Tap(near.gameObject);
		Assert.Empty(combat.targetArray);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EasyDifficultyScalesByHalfAgainAndBattleModeNotAtAll()
	{
		// Difficulty 1 gives 150 health and 15 damage, against 200 and 20 under difficulty 2. Both
		// fit a base of 100 and 10 scaled by 1.5 and 2.
		PlayerPrefs.SetInt("Difficulty", 1);
		BuildScene();
		Ninja(0, Vector3.zero);
		Enemy soldier = SpawnEnemy<Enemy, EnemyPathing>(new Vector3(0, 0, 60), false);
		soldier.gameObject.SetActive(true);
		StartCombat();
		Assert.Equal(150, soldier.CheckHealth());
		Assert.Equal(15, soldier.damage);

		// A second manager is woken with BattleModeManager on the same object, activated only once
		// both are present.
		GameObject arena = Inactive("Arena");
		arena.AddComponent<BattleModeManager>();
		CombatManager battle = arena.AddComponent<CombatManager>();
		arena.SetActive(true);
		Host.Step();
		Assert.Contains(soldier.gameObject, battle.lvlEnemyContainer);
		// It picks up the existing soldier without scaling its health again: it stays 150.
		Assert.Equal(150, soldier.CheckHealth());
	}

	/// <summary>The HUD starts recording unless the setting is off; the results' replay button stops it and opens the view.</summary>
	[Fact]
	public void RecordingFollowsTheSettingAndTheReplayViewOpensFromResults()
	{
		// Starts from Kamcord's reset state so the recording and counters checked below start
		// fresh.
		Kamcord.Reset();
		PlayerPrefs.SetInt("RecordVideo", 0);
		// Each Hud call builds a new HUD. The step after it lets that HUD read RecordVideo: with 0
		// recording stays off, and with 1 it is on.
		Hud();
		Host.Step();
		Assert.False(Kamcord.IsRecording());
		PlayerPrefs.SetInt("RecordVideo", 1);
		Hud();
		Host.Step();
		Assert.True(Kamcord.IsRecording());

		GameObject panel = Inactive("PostBattlePanel");
		PostBattleManager results = panel.AddComponent<PostBattleManager>();
		results.m_GameCenter = new GameObject("GameCenter");
		results._WavesCompleted = Make<UILabel>("Waves", panel);
		results._TotalTime = Make<UILabel>("Time", panel);
		panel.SetActive(true);
		Host.Step();
		// Clicking the results' Kamcord button stops recording, counts one video and shows one
		// view.
		Click(results, "Kamcord");
		Assert.False(Kamcord.IsRecording());
		Assert.Equal(1, Kamcord.VideosRecorded);
		Assert.Equal(1, Kamcord.ViewsShown);

		// Recording is restarted and battle mode forced on. Next then stops the recording (the
		// second video), clears battle mode and queues MissionScreen.
		Kamcord.StartRecording();
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().m_bBattleMode = true;
		Click(results, "Next");
		Assert.False(Kamcord.IsRecording());
		Assert.Equal(2, Kamcord.VideosRecorded);
		Assert.False(GameManager.Instance.m_MissionController.GetComponent<MissionController>().m_bBattleMode);
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Builds a bare HUD at the scene root, with its own root-level parentAnchor. It needs no
	/// BuildScene, unlike HudScene, which hangs both under the HUD camera.
	/// </summary>
	static HUDManager Hud()
	{
		new GameObject("parentAnchor");
		GameObject go = Inactive("HUD");
		HUDManager hud = go.AddComponent<HUDManager>();
		hud.dmLabel = Make<UILabel>("DM", go);
		hud.goldLabel = Make<UILabel>("Gold", go);
		hud.tgLabel = Make<UILabel>("TG", go);
		hud.dmLabel.text = hud.goldLabel.text = hud.tgLabel.text = "0";
		go.SetActive(true);
		return hud;
	}

}

/// <summary>
/// The enemy kinds.
/// </summary>
public class EnemyTests : MissionTest
{
	[Fact]
	public void GrenadierAggroesThrowsAGrenadeThatBlowsASquadMemberUp()
	{
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		EnemyGrenader grenadier = Grenadier(new Vector3(0, 0, 12));
		grenadier.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		// Grenade damage 30 takes the ninja from 100 to the expected 70.
		grenadier.damage = 30;
		grenadier.gameObject.SetActive(true);
		StartCombat();

		Host.Step(240);
		Assert.True(grenadier.IsAttacking());
		Assert.Equal(70, Get<float>(ninja.GetComponent<Player>(), "m_Health"));
		Assert.True(ninja.GetComponent<AstarAI>().GetBlownStatus());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TappedLaserMonkeyIsTargetedAndBurnsASquadMemberWithItsEyes()
	{
		BuildScene();
		GameObject ninja = Ninja(0, Vector3.zero);
		// The monkey stands 12 units ahead and turns to face the ninja at the origin.
		EnemyMonkey monkey = Monkey(new Vector3(0, 0, 12));
		GameObject go = monkey.gameObject;
		go.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		go.SetActive(true);
		CombatManager combat = StartCombat();

		Tap(go);
		Assert.Contains(go, combat.targetArray);
		Host.Step(120);
		Assert.True(monkey.IsAttacking());
		float health = Get<float>(ninja.GetComponent<Player>(), "m_Health");
		// Health strictly between 1 and 99 means the eyes hit, but the member is still alive.
		Assert.InRange(health, 1, 99);
		Assert.Empty(Host.Errors);
	}

	/// <summary>The commander as its prefab holds it: body, boss HUD bar, effects and audio.</summary>
	protected EnemyCommander Commander(Vector3 pos, bool inScene = true)
	{
		// No gun, and inScene is passed through, so the prefab case stays unparented.
		EnemyCommander boss = SpawnEnemy<EnemyCommander, CommanderPathing>(pos, false, inScene);
		Body(boss);
		// Relies on Body, which ran EnemyHud above, to have registered HUD/EnemyHUD. That same bar
		// is then registered as CommanderHUD.
		Host.SetPrefab("HUD/CommanderHUD", Resources.Load("HUD/EnemyHUD") as GameObject);
		// The AudioSource goes on the Shadow child that Body created, found by name.
		boss.transform.FindChild("Shadow").gameObject.AddComponent<AudioSource>();
		boss.hitFX = Host.CreatePrefab("BossHit");
		boss.sweepFX = Host.CreatePrefab("Sweep");
		boss.sweepFX.AddComponent<AudioSource>();
		boss.roarFX = Host.CreatePrefab("Roar");
		boss.roarFX.AddComponent<AudioSource>();
		boss.bossMarker = new GameObject("Marker");
		boss.glow = new GameObject("Glow");
		boss.gunAudio = boss.gameObject.AddComponent<AudioSource>();
		// 500 max health: the test below reads 500 at start and 450 after one accepted 50-point
		// hit.
		boss.m_MaxHealth = 500;
		return boss;
	}

	/// <summary>In a tower too the boss makes its roar effect and roars at the squad.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CommanderRoarsAtTheSquadAndTakesHitsOnlyWhileIdle(bool inTower)
	{
		BuildScene();
		cam.gameObject.AddComponent<CameraShake>();
		GameObject ninja = Ninja(0, Vector3.zero);
		EnemyCommander boss = Commander(new Vector3(0, 0, 8));
		boss.inTower = inTower;
		boss.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		boss.gameObject.SetActive(true);
		StartCombat();

		// A hit sent right after StartCombat leaves health at 500.
		boss.SendMessage("TakeDamage", 50);
		Assert.Equal(500, boss.CheckHealth());
		Host.Step(60);
		// Sixty steps in, the ninja is down to 10 health and blown back.
		Assert.Equal(10, Get<float>(ninja.GetComponent<Player>(), "m_Health"));
		Assert.True(ninja.GetComponent<AstarAI>().GetBlownStatus());
		Host.Step(120);
		// After 120 more steps the invicible flag is off, and the next 50 damage lands: 500 goes
		// to 450.
		Assert.False(boss.invicible);
		boss.SendMessage("TakeDamage", 50);
		Assert.Equal(450, boss.CheckHealth());
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FrostGiantBreathFreezesASquadMemberWhoseIceATapBreaks(bool inTower)
	{
		PlayerPrefs.SetInt("FrostGiantTutorial", 1);
		BuildScene();
		cam.gameObject.AddComponent<CameraShake>();
		GameObject ninja = Ninja(0, Vector3.zero);
		// With 400 max health, the check after 150 steps expects 100 to remain.
		ninja.GetComponent<Player>().m_MaxHealth = 400;
		EnemyGiant giant = SpawnEnemy<EnemyGiant, GiantPathing>(new Vector3(0, 0, 4), false);
		Body(giant);
		Transform model = giant.transform.FindChild("AR_Walk");
		// Rig objects with the frost giant's names go under the AR_Walk model that Body built.
		new GameObject("frstG_01_finalRig_root_jt").transform.parent = new GameObject("frstG_01_finalRig_joints_gp").transform;
		GameObject.Find("frstG_01_finalRig_joints_gp").transform.parent = model;
		new GameObject("frstG_01_finalRig_c_head_ct_gp1").transform.parent = model;
		giant.hitFX = Host.CreatePrefab("SwipeHit");
		giant.sweepFX = Host.CreatePrefab("Sweep");
		giant.sweepFX.AddComponent<AudioSource>();
		giant.roarFX = Host.CreatePrefab("Breath");
		giant.roarFX.AddComponent<AudioSource>();
		giant.gunAudio = giant.gameObject.AddComponent<AudioSource>();
		giant.inTower = inTower;
		giant.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		giant.gameObject.SetActive(true);
		StartCombat();
		ninja.GetComponent<AstarAI>().DetermineTargetFormation(new Vector3(0, 0, -1));

		Host.Step(150);
		Assert.Equal(100, Get<float>(ninja.GetComponent<Player>(), "m_Health"));
		Assert.True(ninja.GetComponent<AstarAI>().GetFrozen());
		// This test builds one Ninja, so the one HitProxy found by name is that member's. Tapping
		// it is expected to break the ice.
		Tap(GameObject.Find("HitProxy"));
		Host.Step();
		Assert.False(ninja.GetComponent<AstarAI>().GetFrozen());
		Assert.Empty(Host.Errors);
	}

	/// <summary>The commander drop.</summary>
	[Fact]
	public void CommanderPortalDropsTheBossWhoLandsAndCanBeFought()
	{
		BuildScene();
		cam.gameObject.AddComponent<CameraShake>();
		Ninja(0, new Vector3(0, 0, -30));
		// The commander prefab is built outside the scene and registered at Characters/Ninja Enemy
		// Commander before activation.
		EnemyCommander prefab = Commander(Vector3.zero, false);
		Host.SetPrefab("Characters/Ninja Enemy Commander", prefab.gameObject);
		prefab.gameObject.SetActive(true);
		GameObject portalGo = Inactive("Commander Portal");
		portalGo.transform.position = new Vector3(0, 0, 20);
		new GameObject("EnterPoint").transform.parent = portalGo.transform;
		// The portal stands at z 20 and its EnterPoint 6 units back toward the squad, at world z
		// 14.
		portalGo.transform.GetChild(0).localPosition = new Vector3(0, 0, -6);
		PortalCommander drop = portalGo.AddComponent<PortalCommander>();
		drop.m_Portal = new GameObject("Portal FX");
		drop.m_PortalSpawn = Make<Animation>("Spawn", portalGo);
		drop.portalAnimObject = new GameObject("Portal Anim");
		drop.portalAnim = drop.portalAnimObject.AddComponent<Animation>();
		drop.enterSFX = portalGo.AddComponent<AudioSource>();
		drop.landSFX = portalGo.AddComponent<AudioSource>();
		drop.HitAxeFX = Host.CreatePrefab("Axe");
		drop.attachArtifact = new GameObject("Artifact");
		portalGo.SetActive(true);
		CombatManager combat = StartCombat();
		// StartCombat leaves the portal inactive, so it is reactivated before OpenPortal.
		Assert.False(portalGo.activeSelf);

		portalGo.SetActive(true);
		drop.OpenPortal();
		Host.Step(35);
		EnemyCommander boss = combat.lvlBoss.GetComponent<EnemyCommander>();
		// Thirty-five steps after opening, the boss exists as lvlBoss with its portal flag set,
		// and a 50-point hit leaves its 500 health.
		Assert.True(boss.portal);
		boss.SendMessage("TakeDamage", 50);
		Assert.Equal(500, boss.CheckHealth());
		Host.Step(30);
		Assert.False(boss.portal);
		// Thirty steps later it has landed at the EnterPoint's x and z, (0, 14); its height is
		// ignored.
		Assert.Equal(new Vector3(0, 0, 14), new Vector3(boss.transform.position.x, 0, boss.transform.position.z));
		Assert.Same(drop.attachArtifact, boss.attachmentDrop);
		Host.Step(70);
		// After 70 more steps the portal FX object compares equal to null under Unity's overloaded
		// ==.
		Assert.True(drop.m_Portal == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GrenadierAndMonkeyDieDropTheirLootAndLeaveTheLevel()
	{
		BuildScene();
		// The ninja stays 80 units back, out of the fight.
		Ninja(0, new Vector3(0, 0, -80));
		EnemyGrenader grenadier = Grenadier(new Vector3(-5, 0, 0));
		grenadier.darkMatterDropRate = 2;
		grenadier.gameObject.SetActive(true);
		EnemyMonkey monkey = Monkey(new Vector3(5, 0, 0));
		// Drop rates of 2 and 1 match the 3 Antimatter objects expected once both enemies are
		// dead.
		monkey.darkMatterDropRate = 1;
		monkey.gameObject.SetActive(true);
		CombatManager combat = StartCombat();

		// 150 damage is more than the monkey's 100 max health.
		grenadier.SendMessage("TakeDamage", 150);
		monkey.SendMessage("TakeDamage", 150);
		Host.Step(45);
		Assert.True(monkey.GetComponent<MonkeyPathing>().GetDeathStatus());
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(Antimatter)).Length);
		Host.Step(90);
		// Both are destroyed after 90 more steps, and the manager's enemy container is empty.
		Assert.True(grenadier == null && monkey == null);
		Assert.Empty(combat.lvlEnemyContainer);
		Assert.Empty(Host.Errors);
	}
}
