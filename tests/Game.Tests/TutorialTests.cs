/*
 * The tests play the Level 1-1 first-run tutorial and the multiplayer base tutorial through a
 * stepped host, tapping screen points, dragging ability buttons and clicking widgets as a player
 * would. They check the step index, comm-link text, PlayerPrefs keys, currency and stored server
 * rows. FirstMission builds the comm-link UI, the mission (with squad, enemies, bunker and boss
 * portal from Level11 when played) and the store, and the first test reads the enemy fields that
 * Level11 fills. The walking, killing and waiting helpers loop over Host.Step with caps on tries
 * and frames. A step that never comes therefore falls through to a failing assertion instead of
 * hanging. BaseEditor resets the multiplayer tutorial's static started flag before each scene
 * build, and every test ends with Level.Clean.
 */
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The first-run tutorial in Level 1-1; the multiplayer tutorial.
/// </summary>
public class TutorialTests : MissionTest
{
	/// <summary>
	/// Returned by Level.Mission in FirstMission; the first test clicks its Store and Compass
	/// widgets.
	/// </summary>
	HUDManager m_Hud;
	/// <summary>
	/// The two soldiers in spawn order, set only when FirstMission(true) runs Level11.
	/// </summary>
	Enemy[] m_Soldiers;
	EnemyGrenader m_Grenadier;
	EnemyMonkey m_Monkey;
	/// <summary>
	/// Set and activated in Level11; the first test drags the first side arm onto its position and
	/// then checks that it is destroyed.
	/// </summary>
	TowerObject m_Bunker;

	/// <summary>The tutorial's comm link prefab (Resources "Tutorial/Tutorial UI") with its panel, arrows and pointer.</summary>
	static void CommLinkPrefab(string path = "Tutorial/Tutorial UI")
	{
		// The child names passed here must match the t.Find lookups below, since Find returns null
		// for an absent child and the AddComponent that follows would then fail.
		GameObject ui = Level.Prefab(path, null, "Panel", "Arrow", "Arrow2", "Arrow3", "Arrow4", "Arrow5", "Pointer",
			"BlackHoleArrow", "GrenadeArrow", "AGArrow", "BlackHoleOffset", "GrenadeOffset", "ShotgunOffset");
		TutorialCommLink link = ui.AddComponent<TutorialCommLink>();
		Transform t = ui.transform;
		link.CommLink = t.Find("Panel").gameObject;
		link.m_text = Child<UILabel>("Text", link.CommLink);
		link.m_button = Child<UIButton>("Button", link.CommLink);
		link.m_buttontext = Child<UILabel>("Label", link.m_button.gameObject);
		link.m_arrow = t.Find("Arrow").gameObject.AddComponent<UISprite>();
		link.m_arrow2 = t.Find("Arrow2").gameObject.AddComponent<UISprite>();
		link.m_arrow3 = t.Find("Arrow3").gameObject.AddComponent<UISprite>();
		link.m_arrow4 = t.Find("Arrow4").gameObject.AddComponent<UISprite>();
		link.m_arrow5 = t.Find("Arrow5").gameObject.AddComponent<UISprite>();
		// Only arrows two to five get an Animation; the first arrow stays a plain sprite.
		foreach (UISprite arrow in new[] { link.m_arrow2, link.m_arrow3, link.m_arrow4, link.m_arrow5 })
		{
			arrow.gameObject.AddComponent<Animation>();
		}
		// The pointer follows a target; the multiplayer test later checks that this target is the
		// TimeMachine.
		link.m_Pointer = t.Find("Pointer").gameObject.AddComponent<UIFollowTarget>();
		link.m_BlackHoleArrow = t.Find("BlackHoleArrow").gameObject.AddComponent<UISprite>();
		link.m_GrenadeArrow = t.Find("GrenadeArrow").gameObject.AddComponent<UISprite>();
		link.m_AGArrow = t.Find("AGArrow").gameObject.AddComponent<UISprite>();
		link._blackHoleOffset = t.Find("BlackHoleOffset").gameObject;
		link._GrenadeOffset = t.Find("GrenadeOffset").gameObject;
		link._ShotgunOffset = t.Find("ShotgunOffset").gameObject;
	}

	/// <summary>
	/// Level 1-1 with its intro and the tutorial object; played, with the leader and the pirate armed,
	/// the side-arm and ability bars (the leader's Black Hole), two soldiers, a grenadier with a monkey
	/// beside it, the bunker and the boss portal with its time gem, and the mission store.
	/// </summary>
	void FirstMission(bool played = false)
	{
		// The prefab is set up before Level.Mission runs the scene setup that creates the
		// TutorialManager.
		CommLinkPrefab();
		// The first test later drags the first ability button, Ability0, onto the monkey.
		Mission().abilities.Add(ItemManager.Instance.GetAbilityByID("TG101"));
		m_Hud = Level.Mission("Level 1-1", null, () =>
		{
			// Without played, the level has only its intro and the tutorial object, with no squad,
			// enemies or bunker, so the shotgun test moves through the steps with NextPage alone.
			if (played)
			{
				Level11();
			}
			Level.Intro();
			// The "Tutorial" tag is what the tests search with FindGameObjectWithTag to tell
			// whether the tutorial survived or was removed.
			new GameObject("TutorialManager").AddComponent<TutorialManager>().tag = "Tutorial";
		});
		MissionShopTests.StorePrefab();
		// Squad setup loads the level, so the mission controller hears of it and finds the ability bars.
		Mission().SendMessage("OnLevelWasLoaded", 1);
	}

	void Level11()
	{
		// These prefabs give the pickups the Antimatter or GoldCoin components, the two that
		// WalkOverLoot looks for.
		Host.SetPrefab("Pickups/Pickup_Antimatter", PickupPrefab("Pickup_Antimatter", typeof(Antimatter), typeof(ResourcePickup)));
		Host.SetPrefab("Pickups/Pickup_GoldCoin", PickupPrefab("Pickup_GoldCoin", typeof(GoldCoin)));
		new GameObject("Attack Cursor").tag = "AttackCursor";
		// The direction (0, -30, 30) tilts the camera 45 degrees down toward +z from 30 units up
		// and 90 units behind the origin.
		cam = Camera.main;
		cam.transform.position = new Vector3(0, 30, -90);
		cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -30, 30));
		// The squad starts at z = -60, with the pirate 2 units to the left, and the soldiers at z
		// = -50 stand 10 units ahead on either side at x = ±3.
		Level.Leader.transform.position = new Vector3(0, 0, -60);
		Gun(Level.Leader, 50);
		GameObject pirate = Level.Squad("Ninja Companion 3", "Companions");
		pirate.GetComponent<Player>().slotID = 3;
		pirate.transform.position = new Vector3(-2, 0, -60);
		Gun(pirate, 50);
		AbilityBars(4, 2);

		enemies = new GameObject("Enemies");
		m_Soldiers = new[] { SpawnEnemy<Enemy, EnemyPathing>(new Vector3(-3, 0, -50), false), SpawnEnemy<Enemy, EnemyPathing>(new Vector3(3, 0, -50), false) };
		m_Grenadier = Grenadier(new Vector3(0, 0, 0));
		m_Monkey = Monkey(new Vector3(3, 0, 0));
		m_Monkey.darkMatterDropRate = m_Grenadier.darkMatterDropRate = 2;
		m_Monkey.goldDropRate = m_Grenadier.goldDropRate = 2;
		// All four turn to face -z, toward the squad, before they are switched on.
		foreach (Component enemy in new Component[] { m_Soldiers[0], m_Soldiers[1], m_Grenadier, m_Monkey })
		{
			enemy.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
			enemy.gameObject.SetActive(true);
		}
		// The bunker is built inactive so that its component, collider and health are all set
		// before SetActive wakes its scripts.
		m_Bunker = Inactive("Bunker").AddComponent<TowerObject>();
		m_Bunker.transform.position = new Vector3(0, 0, 60);
		m_Bunker.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
		m_Bunker.m_MaxHealth = 100;
		m_Bunker.gameObject.SetActive(true);

		PortalBoss portal = BossPortal();
		// The gem sits 50 units below the portal's own position; the first test walks to a fixed
		// world point to pick it up.
		Child("Pickup_TimeGem", portal.gameObject, new Vector3(0, -50, 0)).AddComponent<Pickup>();
		portal.gameObject.SetActive(true);
	}

	/// <summary>The squad walks over the nearest drop lying on the ground, one after another, while the tutorial asks for pickups.</summary>
	void WalkOverLoot(TutorialManager tutorial)
	{
		// At most 12 pickups; the loop ends as soon as the tutorial leaves its PickupItems step.
		for (int i = 0; i < 12 && tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PickupItems; i++)
		{
			Pickup nearest = null;
			foreach (Pickup loot in Object.FindObjectsOfType(typeof(Pickup)))
			{
				// Inactive drops count as already collected and are skipped; among the rest, the
				// one nearest the leader wins.
				if (loot.gameObject.activeSelf && (loot.GetComponent<Antimatter>() != null || loot.GetComponent<GoldCoin>() != null)
					&& (nearest == null || Vector3.Distance(loot.transform.position, Level.Leader.transform.position) < Vector3.Distance(nearest.transform.position, Level.Leader.transform.position)))
				{
					nearest = loot;
				}
			}
			if (nearest == null)
			{
				return;
			}
			// The tap lands on the ground 1 unit to the +x side of the drop, then up to 150 frames
			// run until the drop goes inactive.
			TapAt(new Vector3(nearest.transform.position.x + 1, 0, nearest.transform.position.z));
			for (int f = 0; f < 150 && nearest.gameObject.activeSelf; f++)
			{
				Host.Step();
			}
		}
	}

	/// <summary>The player taps the ground ahead, a stretch at a time, until the leader stands at the point.</summary>
	void WalkTo(Vector3 point)
	{
		// The leader counts as arrived within 2.5 units. For example, from z = -60 to a point at z
		// = -20 (40 away), the taps fall at z = -45, then -30, then -20, since no stretch is
		// longer than 15.
		for (int i = 0; i < 30 && Vector3.Distance(Level.Leader.transform.position, point) > 2.5f; i++)
		{
			Vector3 from = Level.Leader.transform.position;
			Vector3 to = Vector3.Distance(from, point) > 15 ? from + (point - from).normalized * 15 : point;
			TapAt(to);
			for (int f = 0; f < 150 && Vector3.Distance(Level.Leader.transform.position, to) > 2.5f; f++)
			{
				Host.Step();
			}
		}
	}

	/// <summary>The squad walks up to the enemy and the player taps it until it is shot dead.</summary>
	void Kill(Enemy enemy)
	{
		// Unity's overloaded null check makes a destroyed enemy compare equal to null, which ends
		// the loop; at most 10 rounds run.
		for (int i = 0; i < 10 && enemy != null && enemy.CheckHealth() > 0; i++)
		{
			Vector3 at = enemy.transform.position;
			// This tap moves the squad to a point 8 units from the enemy on the leader's side,
			// shifted 2 along x, and 45 frames run.
			TapAt(at + (Level.Leader.transform.position - at).normalized * 8 + new Vector3(2, 0, 0), 45);
			// The enemy may have died and been destroyed during the 45 frames of the first tap.
			if (enemy != null)
			{
				// The attack tap aims 2 units above the enemy's pivot.
				TapAt(enemy.transform.position + new Vector3(0, 2, 0), 45);
			}
		}
	}

	/// <summary>Frames run until the tutorial waits for action (at most a minute of play).</summary>
	static void WaitFor(TutorialManager tutorial, TutorialStep.TutorialAction action)
	{
		// After 1800 frames it returns silently, and the caller's next assertion reports the step
		// that never came.
		for (int i = 0; i < 1800 && tutorial.GetCurrentStep().m_Action != action; i++)
		{
			Host.Step();
		}
	}

	/// <summary>The player taps the world point on screen, then the frames run.</summary>
	void TapAt(Vector3 world, int frames = 1)
	{
		// The press lasts one frame, then the release is followed by the given number of frames.
		Vector3 at = ScreenPoint(world);
		Host.SetMouse(at, true);
		Host.Step();
		Host.SetMouse(at, false);
		Host.Step(frames);
	}

	/// <summary>
	/// A tap at a fixed screen point, for the multiplayer tutorial pages that any tap advances.
	/// </summary>
	static void Tap()
	{
		Host.SetMouse(new Vector3(300, 300, 0), true);
		Host.Step(1);
		Host.SetMouse(new Vector3(300, 300, 0), false);
		Host.Step(1);
	}

	[Fact]
	public void FirstRunTutorialStepsThroughItsPagesGatesTheHudAndSavesCompletion()
	{
		FirstMission(true);
		// 140 frames let the intro finish and the tutorial start before the first checks.
		Host.Step(140);
		TutorialManager tutorial = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
		TutorialCommLink link = tutorial.m_CommLink.GetComponent<TutorialCommLink>();
		Assert.Equal(33, tutorial.m_Steps.Count);
		Assert.True(tutorial.hasStarted);
		Assert.Equal(0, tutorial.m_nIndex);
		Assert.StartsWith("Welcome to the Revolution Soldier!", link.m_text.text);
		Assert.True(link.m_arrow.gameObject.activeSelf);
		Assert.Equal(new Vector3(163.5105f, 145.998f, 0), link.m_arrow.transform.localPosition);

		// A tap 2 units ahead of the leader completes step 0, and the tutorialStarted key is
		// saved.
		TapAt(new Vector3(0, 0, -58));
		Assert.Equal(1, tutorial.m_nIndex);
		Assert.Equal("Now to attack, TAP on the alien scum! ", link.m_text.text);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialStarted"));
		// The store and the compass refuse to open before the store step.
		Click(m_Hud, "Store");
		Click(m_Hud, "Compass");
		Assert.Null(GameObject.Find("MissionStorePanel"));
		Assert.Null(GameObject.Find("ObjectivePanel"));
		// Each soldier tapped is shot dead, and each kill moves the tutorial on.
		foreach (Enemy soldier in m_Soldiers)
		{
			// Each tap is followed by 90 frames for the kill; the two kills take the index from 1
			// to 3.
			TapAt(soldier.transform.position + new Vector3(0, 2, 0), 90);
		}
		Assert.Equal(3, tutorial.m_nIndex);

		// Walking on, the squad is seen by the grenadier, who throws: the Black Hole's turn, the world held.
		TapAt(new Vector3(2, 0, -42));
		WaitFor(tutorial, TutorialStep.TutorialAction.UseAbility);
		// The world stays paused while the tutorial waits for the ability.
		Assert.True(Level.Combat.m_bPaused);
		Drag(GameObject.Find("Ability0"), m_Monkey.transform.position);
		Assert.Equal(TutorialStep.TutorialAction.PickupItems, tutorial.GetCurrentStep().m_Action);
		Host.Step(45);
		// Unity's destroyed-object equality makes the monkey compare equal to null once the Black
		// Hole has removed it.
		Assert.True(m_Monkey == null);
		Kill(m_Grenadier);
		WalkOverLoot(tutorial);
		Assert.StartsWith("Intelligence indictates", link.m_text.text);
		Assert.True(Level.Combat.m_bPaused);

		// The Fusion Grenade is bought in the store, picked up after the tap, and thrown at the bunker.
		Click(m_Hud, "Store");
		MissionStoreManager store = GameObject.Find("MissionStorePanel").GetComponent<MissionStoreManager>();
		Assert.Equal(TutorialStep.TutorialAction.AddGrenade, tutorial.GetCurrentStep().m_Action);
		// Choosing the first weapon slot and buying it costs 300 dark matter, as the next
		// assertion checks.
		Click(store.weaponsList.storeSlots[0], "Purchase");
		int darkMatter = ItemManager.Instance.GetDarkMatter();
		Click(store, "Buy");
		Assert.Equal(darkMatter - 300, ItemManager.Instance.GetDarkMatter());
		WaitFor(tutorial, TutorialStep.TutorialAction.TapScreen);
		GameObject grenade = GameObject.Find("Pickup_Store(Clone)");
		// If no store pickup is found, the tap falls at z = 45, 15 units short of the bunker at z
		// = 60.
		TapAt(grenade == null ? new Vector3(0, 0, 45) : new Vector3(grenade.transform.position.x + 1, 0, grenade.transform.position.z));
		Assert.Equal(TutorialStep.TutorialAction.BunkerSpotted, tutorial.GetCurrentStep().m_Action);
		// The loop also ends once the picked-up grenade is destroyed and compares equal to null.
		for (int f = 0; f < 150 && grenade != null; f++)
		{
			Host.Step();
		}
		TapAt(new Vector3(0, 0, 45));
		WaitFor(tutorial, TutorialStep.TutorialAction.UseAbility2);
		Assert.Equal(1, Mission().sideArms[0].numUses);
		Drag(GameObject.Find("SideArm0"), m_Bunker.transform.position);
		Assert.True(m_Bunker.GetDestructionStatus());
		Assert.Equal(TutorialStep.TutorialAction.DestroyBunker, tutorial.GetCurrentStep().m_Action);

		// The bunker's fall brings the boss in; the Astral Giant dropped after it sends him back.
		WaitFor(tutorial, TutorialStep.TutorialAction.UseAbility3);
		Assert.Equal("Astral Giant", Mission().sideArms[1].itemName);
		GameObject boss = GameObject.Find("Ninja Enemy Commander 2X(Clone)");
		Drag(GameObject.Find("SideArm1"), boss.transform.position);
		Assert.Equal(TutorialStep.TutorialAction.SpotTimeGem, tutorial.GetCurrentStep().m_Action);
		WaitFor(tutorial, TutorialStep.TutorialAction.PickUpGem);
		Assert.False(boss.activeSelf);
		int gems = ItemManager.Instance.GetTimeGems();
		// The leader walks to the fixed point where the gem lies, which should add exactly one
		// time gem.
		WalkTo(new Vector3(175.4f, 0, 188.3f));
		Assert.Equal(gems + 1, ItemManager.Instance.GetTimeGems());
		WaitFor(tutorial, TutorialStep.TutorialAction.LoadingPreMission);
		Assert.Equal(20, tutorial.m_nIndex);

		// Level done: the results, mission, store and squad screens follow, the tutorial kept alive.
		Host.SetScene("MissionScreen", () => new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera");
		Host.LoadScene("MissionScreen");
		Host.Step(2);
		Assert.Same(tutorial, GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>());
		// Index 32 is the last of the 33 steps; the completion key is only written on the Next
		// click after it.
		while (tutorial.m_nIndex < 32)
		{
			Click(link, "Next");
		}
		Assert.True(tutorial.FinishedLevel() && tutorial.WaitingForLevelSelect());
		Assert.False(PlayerPrefs.HasKey("tutorialComplete"));
		Click(link, "Next");
		Host.Step(1);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialComplete"));
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Assert.Null(GameObject.Find("Tutorial UI(Clone)"));
		Level.Clean();
	}

	[Fact]
	public void OwningTheShotgunEndsTheTutorialAndItDoesNotRunAgain()
	{
		// Owning the shotgun is recorded under its item ID and then reread by UpdateIsOwned.
		WeaponItem sbd = ItemManager.Instance.GetWeaponByName("Silent But Deadly");
		PlayerPrefs.SetInt(sbd.itemID, 1);
		sbd.UpdateIsOwned();
		FirstMission();
		Host.Step(140);
		TutorialManager tutorial = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
		// Step 27 is the shotgun purchase; with the gun owned, NextPage does not move past it, and
		// 50 frames later completion is saved.
		while (tutorial.m_nIndex < 27)
		{
			tutorial.NextPage();
		}
		Assert.True(tutorial.BuyingShotGun());
		tutorial.NextPage();
		Assert.Equal(27, tutorial.m_nIndex);
		Assert.False(PlayerPrefs.HasKey("tutorialComplete"));
		Host.Step(50);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialComplete"));
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Level.Clean();

		// After reloading the level, neither the tutorial nor its UI returns, and dark matter is
		// unchanged.
		int darkMatter = ItemManager.Instance.GetDarkMatter();
		Host.LoadScene("Level 1-1");
		Host.Step(200);
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Assert.Null(GameObject.Find("Tutorial UI(Clone)"));
		Assert.Equal(darkMatter, ItemManager.Instance.GetDarkMatter());
		Level.Clean();
	}

	/// <summary>The player's base in the multiplayer editor, with the MP tutorial and the server controller.</summary>
	static MPTutorialManager BaseEditor()
	{
		// The flag is static, so without this reset it would carry over from an earlier build or
		// test.
		MPTutorialManager.hasStarted = false;
		CommLinkPrefab("Tutorial/MPTutorial UI");
		// The scene holds a HUD camera with the tutorial arrow and corner anchors, the server
		// controller, the EditorHud counter, the TimeMachine tagged MP_Base and the tutorial
		// manager.
		Host.SetScene("MP Editor", () =>
		{
			GameObject hud = new GameObject("HUD Camera");
			hud.AddComponent<Camera>().tag = "HUDCamera";
			Level.Widget<UISprite>("TutorialArrow", hud);
			new GameObject("Bottom_Right").transform.parent = hud.transform;
			new GameObject("Bottom_Left").transform.parent = hud.transform;
			new GameObject("ServerController").AddComponent<ServerController>();
			new GameObject("MPEditorHUD").AddComponent<EditorHud>();
			new GameObject("TimeMachine").tag = "MP_Base";
			new GameObject("MPTutorialManager").AddComponent<MPTutorialManager>();
		});
		Host.LoadScene("MP Editor");
		return GameObject.Find("MPTutorialManager").GetComponent<MPTutorialManager>();
	}

	[Fact]
	public void MultiplayerTutorialGrantsTheStarterCurrencyRunsItsStepsAndEndsWithAFreeShield()
	{
		// Clears all stored rows so that no shield row or earlier state carries over.
		BigDB.ResetAll();
		MPTutorialManager tutorial = BaseEditor();
		Host.Step(10);
		Assert.Equal(24, tutorial.m_Steps.Count);
		Assert.True(MPEController.isTutorial);
		// The starter grant is 1500 gold, 500 dark matter and 60 time gems, and the editor HUD
		// receives exactly one currency refresh.
		Assert.Equal(new[] { 1500, 500, 60 }, new[] { ItemManager.Instance.GetGold(), ItemManager.Instance.GetDarkMatter(), ItemManager.Instance.GetTimeGems() });
		Assert.Equal(1, GameObject.Find("MPEditorHUD").GetComponent<EditorHud>().updates);
		TutorialCommLink link = GameObject.Find("MPTutorialUI").GetComponent<TutorialCommLink>();
		Assert.Equal("Welcome to your new Time Base soldier!", link.m_text.text);

		// The first tap shows the OpenStore text, and the second makes the index 1.
		Tap();
		Assert.Equal(MPTutorialStep.TutorialAction.OpenStore, tutorial.GetCurrentStep().m_Action);
		Assert.StartsWith("The Multiverse is threatening!", link.m_text.text);
		Tap();
		Assert.Equal(1, tutorial.m_nIndex);
		while (tutorial.m_nIndex < 18)
		{
			tutorial.NextPage();
		}
		Assert.Equal("Time to make a name for yourself! Pick a user name.", link.m_text.text);
		// The user-name input is placed under the HUD camera.
		Assert.Equal("HUD Camera", GameObject.Find("MPTutorialInput").transform.parent.name);
		tutorial.NextPage();
		// The next page points at the player's base object.
		Assert.Same(GameObject.Find("TimeMachine").transform, link.m_Pointer.target);
		while (tutorial.m_nIndex < 23)
		{
			tutorial.NextPage();
		}
		Assert.False(PlayerPrefs.HasKey("MPtutorialComplete"));
		// 160 frames after the last step, completion is saved, tutorial mode ends and the shield
		// row is written.
		Host.Step(160);
		Assert.Equal(1, PlayerPrefs.GetInt("MPtutorialComplete"));
		Assert.False(MPEController.isTutorial);
		DatabaseObject row = null;
		new BigDB().Load("PlayerLevel", SystemInfo.deviceUniqueIdentifier, r => row = r);
		Assert.True(row.GetBool("isShielded"));
		// The shield ends 72 hours ahead; the 0.1-hour window allows for the time the frames took.
		Assert.InRange((row.GetDateTime("ShieldEndTime") - System.DateTime.UtcNow).TotalHours, 71.9, 72);
		Host.Step(50);
		Assert.Null(GameObject.Find("MPTutorialManager"));
		Assert.Null(GameObject.Find("MPTutorialUI"));
		Level.Clean();
	}

	[Fact]
	public void StarterCurrencyIsGrantedOnceAndAFinishedMultiplayerTutorialDoesNotRun()
	{
		// A player who finished it has the shield row on the server.
		BigDB.ResetAll();
		// A stored PlayerLevel row, even with isShielded false, is what a finished player would
		// already have.
		new BigDB().LoadOrCreate("PlayerLevel", SystemInfo.deviceUniqueIdentifier, row =>
		{
			row.Set("isShielded", false);
			row.Save();
		});
		// With the completion key set, the manager is gone after 10 frames and no gold is granted.
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		BaseEditor();
		Host.Step(10);
		Assert.Null(GameObject.Find("MPTutorialManager"));
		Assert.Equal(0, ItemManager.Instance.GetGold());

		// With only hasAwardedTutorial set, the tutorial runs again, but the starter currency is
		// not granted a second time.
		PlayerPrefs.DeleteKey("MPtutorialComplete");
		PlayerPrefs.SetInt("hasAwardedTutorial", 1);
		MPTutorialManager tutorial = BaseEditor();
		Host.Step(10);
		Assert.Equal("Welcome to your new Time Base soldier!", tutorial.m_CommLink.GetComponent<TutorialCommLink>().m_text.text);
		Assert.Equal(0, ItemManager.Instance.GetGold());
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Level.Clean();
	}
}

/// <summary>Stands for the base editor's HUD (tested on its own): counts the currency refreshes it is sent.</summary>
class EditorHud : MonoBehaviour
{
	/// <summary>
	/// The multiplayer test expects this to be 1 after the first 10 frames.
	/// </summary>
	public int updates;

	void UpdateCurrency()
	{
		updates++;
	}
}
