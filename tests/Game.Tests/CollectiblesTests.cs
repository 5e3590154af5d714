using System;
using UnityEngine;
using Xunit;

/// <summary>
/// B3: the collectibles screen; B4: a collectible found in a mission.
/// </summary>
public class CollectiblesTests : GameTest
{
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
		GameObject holder = new GameObject("Holder");
		holder.transform.parent = parent.transform;
		new GameObject("Placeholder").transform.parent = holder.transform;
		return holder;
	}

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
		screen.activePanel = screen.scrollsPanel;
		go.SetActive(true);
		Host.Step();
		return screen;
	}

	static T Slot<T>(GameObject panel, int i) where T : Component
	{
		return panel.transform.Find("Slot" + i).GetComponent<T>();
	}

	[Fact]
	public void CollectiblesScreenShowsFoundAndMissingEntriesInItsTabs()
	{
		PlayerPrefs.SetInt("Scroll_1-4", 1);
		PlayerPrefs.SetInt("Chrono_1-2", 1);
		PlayerPrefs.SetInt("Artifact_2-6", 1);
		CollectiblesPanelManager screen = Screen();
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
}
