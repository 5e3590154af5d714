/*
 * Builds the objects of a mission scene for tests and checks the game's objectives against them.
 * Level.Prefab registers prefabs with Host so Resources.Load finds them, and Level.Build hands
 * Host a scene builder and loads it. The builder creates the objective manager and popout
 * inactive, so objectives added by the fill callback and references set on the popout are in place
 * before either wakes. Level's static fields are assigned inside that builder, so they hold this
 * test's objects only after Build returns; GameTest's constructor resets them between tests. Each
 * test then runs frames with Host.Step and reads results from objective state and from the banner
 * labels under the popout anchor.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The objects a mission scene holds (cameras, squad leader, combat manager, HUD camera with the
/// objective popout, objective manager, level start), and the HUD prefabs the game loads.
/// Shared by the HUD, objective and tutorial tests.
/// </summary>
static class Level
{
	/// <summary>
	/// Scene objects kept for the tests; they are set while Build loads the scene, and Mission,
	/// Intro and Banners use them afterwards.
	/// </summary>
	public static GameObject Evacuation, Hud, Leader, ObjManager, Popout, Anchor;
	public static CombatManager Combat;
	/// <summary>
	/// Font made by Build; Mission reuses it for the objective card and panel labels, so Build has
	/// to run first.
	/// </summary>
	public static UIFont Font;

	/// <summary>A prefab answered by Resources.Load(path), children named, with the given components.</summary>
	public static GameObject Prefab(string path, System.Type type, params string[] children)
	{
		// The prefab is named after the last path segment, so "HUD/ObjectivePopout" gives
		// "ObjectivePopout"; with no slash, LastIndexOf returns -1, and -1 + 1 keeps the whole
		// path.
		GameObject p = Host.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
		if (type != null)
		{
			p.AddComponent(type);
		}
		// Each listed name becomes a child prefab, so callers can later reach it with
		// transform.Find(name).
		foreach (string name in children)
		{
			GameObject c = Host.CreatePrefab(name);
			c.transform.parent = p.transform;
		}
		// Stored under the full path, which is the key the game passes to Resources.Load.
		Host.SetPrefab(path, p);
		return p;
	}

	/// <summary>Builds the scene of levelName (loaded as Unity does); objectives are added under ObjManager by fill, other objects by more.</summary>
	public static void Build(string levelName, System.Action<GameObject> fill = null, System.Action more = null)
	{
		UIFont font = Font = Host.CreatePrefab("Font").AddComponent<UIFont>();
		// Banners reads the ObjectiveType and ObjectiveText labels on the copies of this prefab
		// that appear under the anchor, so both need a UILabel with a font.
		GameObject popout = Prefab("HUD/ObjectivePopout", typeof(PopoutUpdater), "ObjectiveType", "ObjectiveText", "missionSprite", "darkBackground");
		popout.transform.Find("ObjectiveType").gameObject.AddComponent<UILabel>().font = font;
		popout.transform.Find("ObjectiveText").gameObject.AddComponent<UILabel>().font = font;
		popout.transform.Find("missionSprite").gameObject.AddComponent<UISprite>();
		Prefab("Pickups/Pickup_Antimatter", typeof(Antimatter));
		Prefab("Pickups/Pickup_GoldCoin", typeof(GoldCoin));
		Prefab("HUD/PostMissionPanel", typeof(ResultsPanel));
		Prefab("HUD/PrimaryIcon", typeof(UIFollowTarget));
		Prefab("HUD/SecondaryIcon", typeof(UIFollowTarget));
		// The builder runs when Host.LoadScene below is called, and it runs again on every load of
		// levelName.
		Host.SetScene(levelName, () =>
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<CameraFollow>();
			cam.AddComponent<CameraShake>();
			cam.AddComponent<TerrainInput>();
			new GameObject("MoveCursor").tag = "MoveCursor";
			new GameObject("Player Target");
			Leader = Squad("Ninja", "Player");
			Hud = new GameObject("HUD Camera");
			Hud.tag = "HUDCamera";
			Hud.AddComponent<Camera>();
			// Kept inactive so the ObjectivePopoutManager added next gets parentAnchor and
			// labelFont before it wakes at the end of the builder.
			Popout = GameTest.Inactive("ObjectivePopout", Hud);
			Anchor = new GameObject("popoutAnchor");
			Anchor.transform.parent = Popout.transform;
			ObjectivePopoutManager pop = Popout.AddComponent<ObjectivePopoutManager>();
			pop.parentAnchor = Anchor.transform;
			pop.labelFont = font;
			new GameObject("HUD").transform.parent = Hud.transform;
			Combat = new GameObject("Combat Manager").AddComponent<CombatManager>();
			Evacuation = new GameObject("Evacuation");
			// At x = 50, the same place the tests give their end objective, so the squad arrives
			// at the evacuation point when it reaches the exit.
			Evacuation.transform.position = new Vector3(50, 0, 0);
			Evacuation.AddComponent<Evacuation>();
			new GameObject("Skip").transform.parent = Evacuation.transform;
			Evacuation.transform.Find("Skip").gameObject.AddComponent<SkipScene>();
			GameObject start = new GameObject("Level Start");
			GameObject cut = new GameObject("Cutscene");
			cut.transform.parent = start.transform;
			// Inactive, so the objectives added by fill already sit under it when ObjectiveManager
			// wakes.
			ObjManager = GameTest.Inactive("ObjManager");
			ObjManager.AddComponent<ObjectiveManager>().objPopout = pop;
			// fill runs before more, and both run before anything is woken, so objects made by
			// more also exist when the objectives wake.
			if (fill != null)
			{
				fill(ObjManager);
			}
			if (more != null)
			{
				more();
			}
			// The popout is woken before ObjManager, because the manager's objPopout points at it.
			Popout.SetActive(true);
			ObjManager.SetActive(true);
		});
		// Loading runs the builder above, so Leader, Hud, Anchor and the other fields are set once
		// this returns.
		Host.LoadScene(levelName);
	}

	/// <summary>The level's intro: the cutscene under Level Start with a portal-out event on the leader, the comm link, a HUD button.</summary>
	public static void Intro()
	{
		// Only works after Build, since it looks up the object path Build created.
		GameObject cut = GameObject.Find("Level Start/Cutscene");
		GameObject seq = GameTest.Inactive("Intro", cut);
		seq.tag = "Sequencer";
		USSequencer sequence = seq.AddComponent<USSequencer>();
		sequence.Duration = 3;
		// The event is made inactive and woken only after its FireTime and AffectedObject are set
		// and the leader has its PortalFx child.
		USPlayPortalOutAnimEvent portal = GameTest.Inactive("PortalOut", seq).AddComponent<USPlayPortalOutAnimEvent>();
		portal.FireTime = 1;
		portal.AffectedObject = Level.Leader;
		GameTest.Inactive("PortalFx", Level.Leader);
		portal.gameObject.SetActive(true);
		// The sequencer object is activated only after AutoPlaySequence has its sequence, so it
		// wakes with the reference already set.
		seq.AddComponent<AutoPlaySequence>().sequence = sequence;
		seq.SetActive(true);
		Level.Popout.AddComponent<FadeHUD>();
		GameObject button = new GameObject("StoreButton");
		button.transform.parent = Level.Hud.transform.Find("HUD");
		button.AddComponent<BoxCollider>();
		new GameObject("Background").transform.parent = button.transform;
		button.transform.Find("Background").gameObject.AddComponent<UISprite>();
		// Created inactive so that its container, offset 1100 to the left, and its empty text
		// label exist before the handler wakes.
		CommLinkHandler comm = GameTest.Inactive("CommLink", Level.Hud).AddComponent<CommLinkHandler>();
		comm.commContainer = new GameObject("Container").transform;
		comm.commContainer.parent = comm.transform;
		comm.commContainer.localPosition = new Vector3(-1100, 0, 0);
		comm.textLabel = new GameObject("TextLabel").AddComponent<UILabel>();
		comm.textLabel.transform.parent = comm.commContainer;
		comm.textLabel.text = "";
		comm.gameObject.SetActive(true);
	}

	/// <summary>A mission scene with the HUD bar, the music object and the panels the HUD loads.</summary>
	public static HUDManager Mission(string level, System.Action<GameObject> fill = null, System.Action more = null)
	{
		// These prefabs are registered before Build because the HUD may load them once the scene
		// exists.
		Prefab("HUD/MissionStorePanel", typeof(UIPanel)).AddComponent<StorePanel>();
		Prefab("HUD/RevivePanel", typeof(ReviveManager));
		Prefab("Music/Colonial", typeof(AudioSource));
		// When no fill is given, the mission has a single primary objective, "Exit", at (100, 0,
		// 0). The cast is needed because a lambda has no type of its own for the ?? operator.
		Build(level, fill ?? (System.Action<GameObject>)(man => AddObjective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal").transform.position = new Vector3(100, 0, 0)), more);
		// The music object and the HUD bar are added after Build, so they wake after the scene's
		// objectives have already woken.
		new GameObject("Music").AddComponent<MusicManager>().tag = "Music";
		new GameObject("parentAnchor").transform.parent = Hud.transform;
		GameObject bar = Hud.transform.Find("HUD").gameObject;
		HUDManager hud = bar.AddComponent<HUDManager>();
		hud.goldLabel = Widget<UILabel>("Gold", bar);
		hud.dmLabel = Widget<UILabel>("DarkMatter", bar);
		hud.tgLabel = Widget<UILabel>("TimeGems", bar);
		// The chained assignment starts all three currency labels at "0".
		hud.goldLabel.text = hud.dmLabel.text = hud.tgLabel.text = "0";
		hud.currencyGO = new GameObject("Currency");
		hud.treasures = new GameObject("TreasuresButton");
		hud.treasures.SetActive(false);

		UIFont font = Font;
		// The objective card template is given to the panel as missionTemp, with Header and Info
		// labels using the shared font.
		GameObject card = Prefab("HUD/ObjectiveCard", null, "Header", "Info");
		card.transform.Find("Header").gameObject.AddComponent<UILabel>().font = font;
		card.transform.Find("Info").gameObject.AddComponent<UILabel>().font = font;
		GameObject pause = Prefab("HUD/ObjectivePanel", null, "MissionLabel", "Map", "Missions", "AbortWindow");
		ObjectivePanelManager menu = pause.AddComponent<ObjectivePanelManager>();
		menu.missionLabel = pause.transform.Find("MissionLabel").gameObject.AddComponent<UILabel>();
		menu.missionMap = pause.transform.Find("Map");
		menu.missionTemp = card;
		menu.missionContainer = pause.transform.Find("Missions").gameObject;
		// abortWindow is a non-public field, so it is set through reflection; the window is then
		// hidden so the panel starts with it closed.
		typeof(ObjectivePanelManager).GetField("abortWindow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(menu, pause.transform.Find("AbortWindow").gameObject);
		menu.abortWindow().SetActive(false);
		return hud;
	}

	/// <summary>
	/// Adds an active child under parent holding one T component. It does the same job as
	/// GameTest.Child&lt;T&gt;, which a static class cannot reach.
	/// </summary>
	public static T Widget<T>(string name, GameObject parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>A squad member as its prefab holds it: model with its Animation, buff and ice effects.</summary>
	public static GameObject Squad(string name, string tag)
	{
		// Made inactive so the AstarAI fields below are set before the member wakes when it is
		// activated at the end.
		GameObject ninja = GameTest.Inactive(name);
		ninja.tag = tag;
		GameObject model = new GameObject("Model");
		model.transform.parent = ninja.transform;
		GameObject buff = new GameObject("SpeedBuff");
		buff.transform.parent = ninja.transform;
		GameObject fx = new GameObject("Fx");
		fx.transform.parent = buff.transform;
		new GameObject("Anim").transform.parent = fx.transform;
		fx.transform.GetChild(0).gameObject.AddComponent<Animation>();
		ninja.AddComponent<RVOController>();
		ninja.AddComponent<Player>();
		AstarAI ai = ninja.AddComponent<AstarAI>();
		ai.anim = model.AddComponent<Animation>();
		ai.speedBuff = buff;
		// A single IceFx prefab stands in for all three ice effects.
		ai.iceBlockFx = ai.iceBreakFx = ai.iceBlockLoop = Host.CreatePrefab("IceFx");
		ai.transform_copy = Host.CreatePrefab("Copy").transform;
		ninja.SetActive(true);
		return ninja;
	}

	/// <summary>An objective child of ObjManager with its inspector values.</summary>
	public static T AddObjective<T>(GameObject parent, string name, Objective.ObjectiveType type, string text) where T : Objective
	{
		// The new object is active, but it sits under ObjManager or a chain objective that is
		// still inactive, so it wakes only when ObjManager is activated.
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		T obj = go.AddComponent<T>();
		obj.objType = type;
		obj.objectiveName = text;
		// icons starts as an empty list rather than null.
		obj.icons = new List<GameObject>();
		return obj;
	}

	/// <summary>No exception was thrown in the game's messages (shows them when there were).</summary>
	public static void Clean()
	{
		// On failure the message lists every recorded error, one per line.
		Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
	}

	/// <summary>The banner texts shown under the popout anchor, "TYPE: TEXT".</summary>
	public static List<string> Banners()
	{
		List<string> shown = new List<string>();
		// Every child under the anchor is treated as a banner; a banner with an empty type reads
		// like ": Mission Complete".
		foreach (Transform b in Anchor.transform)
		{
			shown.Add(b.Find("ObjectiveType").GetComponent<UILabel>().text + ": " + b.Find("ObjectiveText").GetComponent<UILabel>().text);
		}
		return shown;
	}
}

/// <summary>
/// Objectives reach complete or failed by their own rules, banners, mission end.
/// </summary>
public class ObjectiveTests : GameTest
{
	[Fact]
	public void ObjectivesCompleteByTheirRulesAndTheLastEndsTheMission()
	{
		GameObject gem = null, enemy = null;
		CollectObj collect = null;
		KillTargetsObj kill = null;
		ReachDestObj exit = null;
		// Three objectives are set up: a primary collect, a bonus kill with one target tagged
		// "Enemies", and a primary exit at x = 50 marked as the end objective.
		Level.Build("Level 2-1", man =>
		{
			gem = new GameObject("Gem");
			enemy = new GameObject("Alien");
			enemy.tag = "Enemies";
			collect = Level.AddObjective<CollectObj>(man, "Collect", Objective.ObjectiveType.Primary, "Collect the gem");
			collect.collectables = new List<GameObject> { gem };
			kill = Level.AddObjective<KillTargetsObj>(man, "Kill", Objective.ObjectiveType.Secondary, "Kill the Aliens");
			kill.targets = new List<GameObject> { enemy };
			exit = Level.AddObjective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal");
			exit.endObjective = true;
			exit.transform.position = new Vector3(50, 0, 0);
		});
		Host.Step(10);
		Level.Clean();
		Assert.Contains("PRIMARY OBJECTIVE: COLLECT THE GEM", Level.Banners());
		Assert.Contains("BONUS OBJECTIVE: KILL THE ALIENS", Level.Banners());

		// Destroying the only collectable completes the collect objective but leaves the kill
		// objective open.
		Object.Destroy(gem);
		Host.Step(2);
		Assert.True(collect.IsComplete());
		Assert.Contains("OBJECTIVE MET: COLLECT THE GEM", Level.Banners());
		Assert.False(kill.IsComplete());

		Object.Destroy(enemy);
		Host.Step(2);
		Assert.True(kill.IsComplete());
		Assert.False(exit.IsComplete());
		// This puts the leader 2 units from the exit at x = 50, which completes the exit objective
		// and starts the mission end.
		Level.Leader.transform.position = new Vector3(48, 0, 0);
		Host.Step(2);
		Assert.True(exit.IsComplete());
		Assert.True(Level.ObjManager.GetComponent<ObjectiveManager>().endStarted);
		Host.Step(2);
		Assert.True(Level.Evacuation.GetComponent<Evacuation>().GetInPlace(), Level.Leader.transform.position.ToString());
		// Sends OnMouseDown to the Skip object the way a tap would, skipping the evacuation.
		Level.Evacuation.transform.Find("Skip").SendMessage("OnMouseDown");
		Host.Step(1);
		Assert.True(Level.Combat.missionSuccess);
		Assert.Equal(new List<string> { ": Mission Complete" }, Level.Banners());
		// The HUD bar is hidden once the mission ends.
		Assert.False(Level.Hud.transform.Find("HUD").gameObject.activeSelf);
		Host.Step(90);
		// ResultsPanel records what ShowPanel received, so true here means the panel was shown for
		// a success.
		Assert.True(GameObject.Find("PostMissionPanel").GetComponent<ResultsPanel>().shown);
		Level.Clean();
	}

	/// <summary>Two goals met while the fact panel is open both show, one under the other, once it closes.</summary>
	[Fact]
	public void ObjectivesMetUnderTheFactPanelEachShowTheirBannerWhenItCloses()
	{
		GameObject gem = null, coin = null;
		Level.Build("Level 2-1", man =>
		{
			gem = new GameObject("Gem");
			coin = new GameObject("Coin");
			Level.AddObjective<CollectObj>(man, "Gem", Objective.ObjectiveType.Primary, "Collect the gem").collectables = new List<GameObject> { gem };
			Level.AddObjective<CollectObj>(man, "Coin", Objective.ObjectiveType.Secondary, "Collect the coin").collectables = new List<GameObject> { coin };
			ReachDestObj exit = Level.AddObjective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal");
			exit.endObjective = true;
			exit.transform.position = new Vector3(50, 0, 0);
		});
		// Runs 200 frames first; while the object named "ChronoFactPanel(Clone)" exists, the two
		// completions below show no banner.
		Host.Step(200);
		GameObject facts = new GameObject("ChronoFactPanel(Clone)");
		Object.Destroy(gem);
		Object.Destroy(coin);
		Host.Step(2);
		Assert.Empty(Level.Banners());

		Object.Destroy(facts);
		Host.Step(15);
		Assert.Equal(new List<string> { "OBJECTIVE MET: COLLECT THE GEM", "OBJECTIVE MET: COLLECT THE COIN" }, Level.Banners());
		// The two banners sit at different heights, so they are stacked rather than drawn over
		// each other.
		Assert.NotEqual(Level.Anchor.transform.GetChild(0).localPosition.y, Level.Anchor.transform.GetChild(1).localPosition.y);
		Level.Clean();
	}

	[Fact]
	public void ObjectivesFailByTheirRulesAndTheTimeOutEndsTheMissionFailed()
	{
		GameObject villager = null;
		SurviveObj survive = null;
		StealthObj sneak = null;
		TimerObj timer = null;
		// The timer's HUD prefab: a UIAnchor with a Label child that the countdown text goes into.
		GameObject clock = Level.Prefab("HUD/Timer", typeof(UIAnchor), "Label");
		clock.transform.GetChild(0).gameObject.AddComponent<UILabel>();
		Level.Build("Level 2-3", man =>
		{
			villager = new GameObject("Villager");
			survive = Level.AddObjective<SurviveObj>(man, "Survive", Objective.ObjectiveType.Secondary, "Protect the villager");
			survive.survivors = new List<GameObject> { villager };
			sneak = Level.AddObjective<StealthObj>(man, "Sneak", Objective.ObjectiveType.Secondary, "Stay hidden");
			timer = Level.AddObjective<TimerObj>(man, "Timer", Objective.ObjectiveType.Primary, "Escape in time");
			timer.TimeSet = 3;
			timer.timerPrefab = clock;
			timer.target = timer.transform;
		});
		Host.Step(10);
		Level.Clean();
		Assert.False(survive.IsFailed() || sneak.IsFailed() || timer.IsFailed());

		Object.Destroy(villager);
		Host.Step(2);
		Assert.True(survive.IsFailed());
		Assert.Contains("OBJECTIVE FAILED: PROTECT THE VILLAGER", Level.Banners());
		// Adding an attacker to the combat manager makes the stealth objective fail on the next
		// frame.
		Level.Combat.attackerList.Add(new GameObject("Sniper"));
		Host.Step(1);
		Assert.True(sneak.IsFailed());
		Assert.Contains("OBJECTIVE FAILED: STAY HIDDEN", Level.Banners());

		// The level's start event sets the clock going.
		timer.SendMessage("SetStart", true);
		Host.Step(45);
		Assert.Equal("0:01", Level.Hud.GetComponentInChildren<UIAnchor>().GetComponentInChildren<UILabel>().text);
		Assert.False(timer.IsFailed());
		Host.Step(50);
		Assert.True(timer.IsFailed());
		Assert.Contains("OBJECTIVE FAILED: ESCAPE IN TIME", Level.Banners());
		// After the timed objective fails, the mission ends in failure, and its banner has an
		// empty type.
		Host.Step(80);
		Assert.Equal(new List<string> { ": Mission Failed" }, Level.Banners());
		Assert.False(Level.Combat.missionSuccess);
		Host.Step(90);
		// false means ShowPanel was called with success false, not that the panel never received
		// the call.
		Assert.False(GameObject.Find("PostMissionPanel").GetComponent<ResultsPanel>().shown);
		Level.Clean();
	}

	[Fact]
	public void ChainedPoweredStealthTimedAndSurviveObjectivesComplete()
	{
		ProgressiveObj chain = null;
		PowerUpObj power = null;
		ReachDestObj portal = null;
		StealthObj sneak = null;
		TimerObj timer = null;
		SurviveObj survive = null;
		TeslaMachine machine = null;
		Level.Prefab("HUD/Timer", typeof(UIAnchor), "Label").transform.GetChild(0).gameObject.AddComponent<UILabel>();
		Level.Build("Level 3-1", man =>
		{
			// The chain starts with an empty name and takes on the name of its current child step,
			// as the assertions on objectiveName check.
			chain = Level.AddObjective<ProgressiveObj>(man, "Chain", Objective.ObjectiveType.Primary, "");
			power = Level.AddObjective<PowerUpObj>(chain.gameObject, "Power", Objective.ObjectiveType.Primary, "Power the machine");
			power.frozen = false;
			machine = Inactive("Tesla").AddComponent<TeslaMachine>();
			machine.transform.position = new Vector3(0, 0, 10);
			machine.gameObject.AddComponent<BoxCollider>();
			machine.gameObject.AddComponent<AudioSource>();
			machine.gameObject.AddComponent<InputManager>();
			machine.shielded = false;
			machine.teslaFX = Inactive("TeslaFX");
			machine.gameObject.SetActive(true);
			power.machines = new List<GameObject> { machine.gameObject };
			portal = Level.AddObjective<ReachDestObj>(chain.gameObject, "Portal", Objective.ObjectiveType.Primary, "Reach the portal");
			portal.transform.position = new Vector3(-80, 0, 0);
			sneak = Level.AddObjective<StealthObj>(man, "Sneak", Objective.ObjectiveType.Secondary, "Stay hidden");
			new GameObject("End").transform.parent = sneak.transform;
			sneak.transform.Find("End").gameObject.AddComponent<StealthEndTrigger>();
			timer = Level.AddObjective<TimerObj>(man, "Timer", Objective.ObjectiveType.Primary, "Escape in time");
			timer.TimeSet = 60;
			timer.timerPrefab = (GameObject)Resources.Load("HUD/Timer");
			new GameObject("End").transform.parent = timer.transform;
			timer.target = timer.transform.Find("End");
			timer.target.gameObject.AddComponent<EndTimerTrigger>();
			survive = Level.AddObjective<SurviveObj>(man, "Survive", Objective.ObjectiveType.Secondary, "Protect the villager");
			survive.survivors = new List<GameObject> { new GameObject("Villager") };
		});
		// The collider passed to the trigger messages below, so triggers see the leader.
		Collider leader = Level.Leader.AddComponent<SphereCollider>();
		Host.Step(10);
		Assert.Equal("Power the machine", chain.objectiveName);
		Assert.False(portal.gameObject.activeSelf);

		// Tap the machine, the squad reaches it: powered, and the chain moves on.
		machine.SendMessage("OnTriggerEnter", leader);
		// The squad touching the machine before it is tapped does not activate it.
		Assert.False(machine.active);
		// A press and release at the same screen point over two frames makes a tap; the next
		// trigger then powers the machine.
		Host.SetMouse(new Vector3(480, 320, 0), true);
		Host.Step(1);
		Host.SetMouse(new Vector3(480, 320, 0), false);
		machine.SendMessage("OnTriggerEnter", leader);
		Host.Step(1);
		Assert.True(power.IsComplete());
		Assert.Contains("OBJECTIVE MET: POWER THE MACHINE", Level.Banners());
		Assert.True(portal.gameObject.activeSelf);
		Host.Step(2);
		Assert.Equal("Reach the portal", chain.objectiveName);
		Assert.False(chain.IsComplete());

		sneak.transform.Find("End").SendMessage("OnTriggerEnter", leader);
		timer.target.SendMessage("OnTriggerEnter", leader);
		// This puts the leader 2 units from the portal at x = -80.
		Level.Leader.transform.position = new Vector3(-78, 0, 0);
		Host.Step(3);
		Assert.True(portal.IsComplete() && chain.IsComplete());
		Assert.True(sneak.IsComplete() && timer.IsComplete() && survive.IsComplete());
		Assert.False(timer.IsFailed());
		Level.Clean();
	}

	[Fact]
	public void ARaidBuildingObjectiveWaitsForTheBuildingSpawnedLaterAndCompletesWhenItFalls()
	{
		KillTargetsObj machine = null;
		Level.Build("Level 2-2", man =>
		{
			// The manager and the objective both switch to raid behaviour; the objective waits for
			// a building of the Base type.
			man.GetComponent<ObjectiveManager>().UseMultiplayerBehavior = true;
			machine = Level.AddObjective<KillTargetsObj>(man, "Machine", Objective.ObjectiveType.Primary, "Destroy the Time Machine");
			machine.UseMultiplayerBehavior = true;
			machine.mpType = KillTargetsObj.MPBuildingType.Base;
		});
		Host.Step(3);
		Assert.False(machine.IsComplete());
		// The building is tagged MP_Base and appears only after the objective has already woken,
		// and it must not complete the objective until it is destroyed.
		GameObject building = new GameObject("TimeMachine_MP");
		building.tag = "MP_Base";
		Host.Step(3);
		Assert.False(machine.IsComplete());
		Object.Destroy(building);
		Host.Step(3);
		Assert.True(machine.IsComplete());
		Assert.Empty(Host.Errors);
		Level.Clean();
	}

	[Fact]
	public void OnlyAnEndObjectiveEndsAStoryMissionWhileARaidEndsWhenTheRequiredOnesAreDone()
	{
		// Runs the same scene as a story mission and then as a raid, building a new scene on each
		// pass.
		foreach (bool raid in new[] { false, true })
		{
			GameObject gem = null;
			CollectObj bonus = null;
			Level.Build("Level 2-2", man =>
			{
				man.GetComponent<ObjectiveManager>().UseMultiplayerBehavior = raid;
				gem = new GameObject("Gem");
				Level.AddObjective<CollectObj>(man, "Collect", Objective.ObjectiveType.Primary, "Collect the gem").collectables = new List<GameObject> { gem };
				bonus = Level.AddObjective<CollectObj>(man, "Bonus", Objective.ObjectiveType.Secondary, "Collect the coin");
				bonus.collectables = new List<GameObject> { new GameObject("Coin") };
			});
			Host.Step(5);
			// A story mission shows two objective banners at the start, while a raid shows none.
			Assert.Equal(raid ? 0 : 2, Level.Banners().Count);
			Object.Destroy(gem);
			Host.Step(3);
			ObjectiveManager objectives = Level.ObjManager.GetComponent<ObjectiveManager>();
			Assert.True(objectives.MissionsComplete());
			Assert.False(bonus.IsComplete());
			// Only the raid starts the mission end and triggers the unfinished bonus once the
			// required objective is done; the story mission waits for an end objective, and this
			// scene has none.
			Assert.Equal(raid, objectives.endStarted);
			Assert.Equal(raid, bonus.EndTriggered());
		}
		Level.Clean();
	}
}

/// <summary>Stands for the results panel prefab (the results panel's PostMissionManager): records what it was shown.</summary>
class ResultsPanel : MonoBehaviour
{
	/// <summary>
	/// Stays null until ShowPanel is called; after that it holds the success value the panel was
	/// given.
	/// </summary>
	public bool? shown;

	/// <summary>
	/// Private, so it can only be reached by name as a message.
	/// </summary>
	void ShowPanel(bool success)
	{
		shown = success;
	}
}
