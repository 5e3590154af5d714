/*
 * Builds a collectibles screen and a mission scene from plain objects, and checks how collectibles
 * are shown when found and when still missing. The first test marks items found through
 * PlayerPrefs keys, builds the screen with three slot panels and four tab objects, then reads slot
 * labels and switches tabs by name. The second test moves the "Player"-tagged leader onto a
 * collectible whose object name is its key. It then checks that the popup pauses play and records
 * the key and count, and that Close resumes play and destroys the popup.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The collectibles screen; a collectible found in a mission.
/// </summary>
public class CollectiblesTests : GameTest
{
	/// <summary>
	/// Each slot is built inactive and filled before it is activated, so its references are set
	/// before it wakes. The panel is activated only after all slots exist. Slots are named from
	/// "Slot0" upward, so 13 slots give Slot0 to Slot12, the names Slot&lt;T&gt; looks up.
	/// </summary>
	static GameObject Panel<T>(string name, GameObject parent, int slots, Action<T> fill) where T : Component
	{
		GameObject panel = Inactive(name, parent);
		panel.AddComponent<UIDraggablePanel>();
		for (int i = 0; i < slots; i++)
		{
			GameObject slot = Inactive("Slot" + i, panel);
			fill(slot.AddComponent<T>());
			slot.SetActive(true);
		}
		panel.SetActive(true);
		return panel;
	}

	/// <summary>A holder whose first child is the placeholder model that a found item replaces.</summary>
	static GameObject Holder(GameObject parent)
	{
		// The placeholder is the holder's only child when built. The first test expects child 0 to
		// be "lantern(Clone)" once a found fact is shown.
		GameObject holder = new GameObject("Holder");
		holder.transform.parent = parent.transform;
		new GameObject("Placeholder").transform.parent = holder.transform;
		return holder;
	}

	/// <summary>
	/// Used both for the screen's fact slots and for the fact popup prefab in the mission test, so
	/// both carry the same labels, title sprite and holder.
	/// </summary>
	static void FillFact(ChronoFactManager fact)
	{
		fact.nameTitle = Make<UILabel>("Name", fact.gameObject);
		fact.itemInfo = Make<UILabel>("Info", fact.gameObject);
		fact.itemCreated = Make<UILabel>("Created", fact.gameObject);
		fact.itemYear = Make<UILabel>("Year", fact.gameObject);
		fact.titleSprite = Make<UISprite>("Title", fact.gameObject);
		fact.itemBackground = Holder(fact.gameObject);
	}

	static CollectiblesPanelManager Screen()
	{
		// The root stays inactive until every panel and reference is set. Tab objects are named
		// exactly as the Click names and as the paths read later, such as
		// "Chronofacts/Background".
		GameObject go = Inactive("CollectiblesPanel");
		CollectiblesPanelManager screen = go.AddComponent<CollectiblesPanelManager>();
		screen.titleSprite = Make<UISprite>("Title", go);
		foreach (string tab in new[] { "Ninja Scrolls", "Chronofacts", "Artifacts", "Cutscenes" })
		{
			GameObject t = new GameObject(tab);
			t.transform.parent = go.transform;
			Make<UISprite>("Background", t);
			Make<UILabel>("Label", t).text = tab;
		}
		screen.scrollsPanel = Panel<NinjaScrollHandler>("NinjaScrollPanel", go, 10, s => s.scrollText = Make<UILabel>("Text", s.gameObject));
		screen.factsPanel = Panel<ChronoFactManager>("FactsPanel", go, 13, FillFact);
		screen.artifactsPanel = Panel<ArtifactHandler>("ArtifactsPanel", go, 3, a =>
		{
			a.nameLabel = Make<UILabel>("Name", a.gameObject);
			a.levelLabel = Make<UILabel>("Level", a.gameObject);
			a.artifactHolder = Holder(a.gameObject);
		});
		screen.cutscenePanel = Inactive("CutscenePanel", go);
		// All three panels are active when built. The later check that the facts panel is inactive
		// shows that the screen keeps only activePanel, here the scrolls panel, shown.
		screen.activePanel = screen.scrollsPanel;
		go.SetActive(true);
		Host.Step();
		return screen;
	}

	/// <summary>
	/// If a slot name is missing, Find returns null and the GetComponent call throws.
	/// </summary>
	static T Slot<T>(GameObject panel, int i) where T : Component
	{
		return panel.transform.Find("Slot" + i).GetComponent<T>();
	}

	[Fact]
	public void CollectiblesScreenShowsFoundAndMissingEntriesInItsTabs()
	{
		// The keys are set before the screen is built, so it sees them when it wakes. Each key
		// marks the entry in slot 1 of its panel, which leaves slot 0 missing in all three panels.
		PlayerPrefs.SetInt("Scroll_1-4", 1);
		PlayerPrefs.SetInt("Chrono_1-2", 1);
		PlayerPrefs.SetInt("Artifact_2-6", 1);
		CollectiblesPanelManager screen = Screen();
		// A missing scroll says where to find it. A missing fact shows "???" as its year, and a
		// missing artifact shows "????" as its name, while the artifact's level label still names
		// its world.
		Assert.Equal("Find this scroll in \nWorld 1-2", Slot<NinjaScrollHandler>(screen.scrollsPanel, 0).scrollText.text);
		Assert.Equal("Patience in winter brings victory in spring.", Slot<NinjaScrollHandler>(screen.scrollsPanel, 1).scrollText.text);
		ChronoFactManager fact = Slot<ChronoFactManager>(screen.factsPanel, 1);
		Assert.Equal("The Midnight Ride", fact.nameTitle.text);
		Assert.Equal("lantern(Clone)", fact.itemBackground.transform.GetChild(0).name);
		Assert.Equal("???", Slot<ChronoFactManager>(screen.factsPanel, 0).itemYear.text);
		Assert.Equal("Golden Scarab", Slot<ArtifactHandler>(screen.artifactsPanel, 1).nameLabel.text);
		Assert.Equal("????", Slot<ArtifactHandler>(screen.artifactsPanel, 0).nameLabel.text);
		Assert.Equal("World 1-7", Slot<ArtifactHandler>(screen.artifactsPanel, 0).levelLabel.text);
		Assert.False(screen.factsPanel.activeSelf);

		// Each tab click shows its panel and hides the one before. It also swaps the title sprite
		// and the tab's background sprite, and leaves the other tabs' labels as built.
		Click(screen, "Chronofacts");
		Assert.True(screen.factsPanel.activeSelf);
		Assert.False(screen.scrollsPanel.activeSelf);
		Assert.Equal("chronoFacts_title", screen.titleSprite.spriteName);
		Assert.Equal("chronofacts_active", GameObject.Find("Chronofacts/Background").GetComponent<UISprite>().spriteName);
		Assert.Equal("Ninja Scrolls", GameObject.Find("Ninja Scrolls/Label").GetComponent<UILabel>().text);
		Click(screen, "Artifacts");
		Assert.True(screen.artifactsPanel.activeSelf);
		Assert.False(screen.factsPanel.activeSelf);
		Click(screen, "Cutscenes");
		Assert.True(screen.cutscenePanel.activeSelf);
		Click(screen, "Close");
		Assert.False(screen.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	/// <summary>The mission's combat manager, leader, HUD camera and followed camera, the squad's progress on MissionController.</summary>
	static CameraFollow MissionScene()
	{
		// Touches the singleton only so that it exists, with its mission controller, before the
		// scene loads. The test later finds "MissionController" by name.
		GameManager.Instance.ToString();
		Host.LoadScene("Level 1-2");
		GameObject antimatter = Host.CreatePrefab("Pickup_Antimatter");
		antimatter.AddComponent<Antimatter>();
		Host.SetPrefab("Pickups/Pickup_Antimatter", antimatter);
		GameObject gold = Host.CreatePrefab("Pickup_GoldCoin");
		gold.AddComponent<GoldCoin>();
		Host.SetPrefab("Pickups/Pickup_GoldCoin", gold);
		GameObject boost = Host.CreatePrefab("SpeedBoostAudio");
		boost.AddComponent<AudioSource>();
		Host.SetPrefab("Abilities/SpeedBoostAudio", boost);
		GameObject leader = new GameObject("Ninja");
		// WalkInto finds the leader by this tag. Its AstarAI is disabled, and the test places it
		// by hand.
		leader.tag = "Player";
		leader.AddComponent<AstarAI>().enabled = false;
		new GameObject("HUD Camera").tag = "HUDCamera";
		Make<CombatManager>("Combat Manager");
		new GameObject("ObjManager");
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		CameraFollow follow = cam.AddComponent<CameraFollow>();
		Host.Step();
		return follow;
	}

	/// <summary>A collectible placed in the level (named by its id) that the leader walks into, and its popup prefab as the HUD holds it.</summary>
	static T WalkInto<T>(string name, Action<T> fill, string id) where T : Component
	{
		// The popup prefab is filled and registered under "HUD/" plus its name. The collectible
		// object is named by its key, e.g. "Chrono_1-2", and the leader is put on its position.
		// After two steps the collectible must be gone and a "(Clone)" of the prefab present. If
		// none was spawned, Find returns null and the call throws.
		GameObject prefab = Host.CreatePrefab(name);
		fill(prefab.AddComponent<T>());
		Host.SetPrefab("HUD/" + name, prefab);
		GameObject collectible = new GameObject(id);
		collectible.transform.position = new Vector3(12, 0, 6);
		collectible.AddComponent<Pickup>();
		GameObject.FindGameObjectWithTag("Player").transform.position = collectible.transform.position;
		Host.Step(2);
		Assert.Null(GameObject.Find(id));
		return GameObject.Find(name + "(Clone)").GetComponent<T>();
	}

	[Fact]
	public void FoundCollectiblesPauseTheMissionShowTheirEntryAndCloseToResume()
	{
		CameraFollow camera = MissionScene();
		MissionController mission = GameObject.Find("MissionController").GetComponent<MissionController>();
		ChronoFactManager fact = WalkInto<ChronoFactManager>("ChronoFactPanel", FillFact, "Chrono_1-2");
		Assert.True(Get<bool>(camera, "m_bPaused"));
		Assert.Equal("The Midnight Ride", fact.nameTitle.text);
		Assert.Equal(1, mission.collectedFacts);
		Assert.Equal(1, PlayerPrefs.GetInt("Chrono_1-2"));
		// Close followed by one step clears the camera pause and destroys the popup. A destroyed
		// component compares equal to null under UnityEngine.Object equality.
		Click(fact, "Close");
		Host.Step();
		Assert.False(Get<bool>(camera, "m_bPaused"));
		Assert.True(fact == null);

		NinjaScrollHandler scroll = WalkInto<NinjaScrollHandler>("NinjaScroll", s => s.scrollText = Make<UILabel>("Text", s.gameObject), "Scroll_1-2");
		// The scroll popup also sets Time.timeScale to 0, and closing it restores 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Get<bool>(camera, "m_bPaused"));
		Assert.Equal("The shadow moves where the lantern does not shine.", scroll.scrollText.text);
		Assert.Equal(1, mission.collectedScrolls);
		Click(scroll, "Close");
		Host.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(scroll == null);

		ArtifactHandler artifact = WalkInto<ArtifactHandler>("ArtifactPanel", a =>
		{
			a.nameLabel = Make<UILabel>("Name", a.gameObject);
			a.levelLabel = Make<UILabel>("Level", a.gameObject);
			a.artifactHolder = Holder(a.gameObject);
		}, "Artifact_1-7");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Musket of the Minutemen", artifact.nameLabel.text);
		Click(artifact, "Close");
		Host.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Get<bool>(camera, "m_bPaused"));
		Assert.Equal(1, PlayerPrefs.GetInt("Artifact_1-7"));
		Assert.Empty(Host.Errors);
	}
}
