/*
 * Runs the collectibles screen, which has one panel each for chronofacts, ninja scrolls, artifacts
 * and cutscenes, and fills each panel's entry handlers from CollectiblesManager. Entries whose id
 * exists as a PlayerPrefs key are sent UpdateCollectible, and the rest are sent ShowBlank. A tab
 * click hides activePanel, shows the chosen panel, changes the title sprite and swaps the tab
 * graphics.
 */
using UnityEngine;

public class CollectiblesPanelManager : MonoBehaviour {
	
	public UISprite titleSprite;
	public GameObject factsPanel;
	public GameObject scrollsPanel;
	public GameObject artifactsPanel;
	public GameObject cutscenePanel;
	public GameObject activePanel;
	
	GameObject activeTab;
	
	ChronoFactManager[] facts;
	NinjaScrollHandler[] scrolls;
	ArtifactHandler[] artifacts;

	// Use this for initialization
	void Awake () {
		// GetComponentsInChildren skips inactive objects, so all three panels must be active at
		// Awake for their handlers to be cached.
		scrolls = scrollsPanel.GetComponentsInChildren<NinjaScrollHandler>();
		facts = factsPanel.GetComponentsInChildren<ChronoFactManager>();
		artifacts = artifactsPanel.GetComponentsInChildren<ArtifactHandler>();
		activeTab = GameObject.Find("Ninja Scrolls");
	}
	void Start () {
		// Filling happens before the facts and artifacts panels are hidden, because each update
		// looks up the panel's UIDraggablePanel with GetComponentInChildren, which finds only
		// active components.
		UpdateCollectibles();
		factsPanel.SetActive(false);
		artifactsPanel.SetActive(false);
	}
	
	void HandleClick(string name)
	{
		switch(name)
		{
		case "Ninja Scrolls":
			// The first three tabs do nothing if their panel is already shown; Cutscenes switches
			// every time it is clicked.
			if(!scrollsPanel.activeSelf)
			{
				titleSprite.spriteName = "ninjaScrolls_title";
				activePanel.SetActive(false);
				scrollsPanel.SetActive(true);
				activePanel = scrollsPanel;
				ToggleActiveGraphics(name);
			}
			break;
		case "Chronofacts":
			if(!factsPanel.activeSelf)
			{
				titleSprite.spriteName = "chronoFacts_title";
				activePanel.SetActive(false);
				factsPanel.SetActive(true);
				activePanel = factsPanel;
				ToggleActiveGraphics(name);
			}
			break;
		case "Artifacts":
			if(!artifactsPanel.activeSelf)
			{
				titleSprite.spriteName = "artifacts_title";
				activePanel.SetActive(false);
				artifactsPanel.SetActive(true);
				activePanel = artifactsPanel;
				ToggleActiveGraphics(name);
			}
			break;
		case "Cutscenes":
			titleSprite.spriteName = "cutscenes_title";
			activePanel.SetActive(false);
			cutscenePanel.SetActive(true);
			activePanel = cutscenePanel;
			ToggleActiveGraphics(name);
			break;
		case "Close":
			gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}
	
	void ToggleActiveGraphics(string newGraphic)
	{
		// The previous tab gets back its plain background and takes its label text from its object
		// name. Tab objects must therefore be named exactly like the button names, which are also
		// passed to GameObject.Find. For "Ninja Scrolls" the active sprite becomes
		// "ninjascrolls_active".
		activeTab.transform.Find("Background").GetComponent<UISprite>().spriteName = "tab_bg";
		activeTab.transform.Find("Label").GetComponent<UILabel>().text = activeTab.name;
		activeTab = GameObject.Find(newGraphic);
		string tempName = newGraphic.Replace(" ",string.Empty).ToLower();
		activeTab.transform.Find("Background").GetComponent<UISprite>().spriteName = tempName + "_active";
		activeTab.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void UpdateCollectibles()
	{
		UpdateChronoFacts();
		UpdateNinjaScrolls();
		UpdateArtifacts();
		
	}
	
	void UpdateChronoFacts()
	{
		int counter = 0;
		Debug.Log (CollectiblesManager.Instance.GetChronoFacts().Count);
		foreach(ChronoFact chronofact in CollectiblesManager.Instance.GetChronoFacts())
		{
			// Facts whose id has "Artifact" as its first piece are left out, and counter advances
			// only for kept facts. With "Artifact_a" then "Fact_b", "Fact_b" fills facts[0].
			string[] id = chronofact.id.Split('_');
			if(id[0] != "Artifact")
			{
				facts[counter].chrono = chronofact;
				// A PlayerPrefs key equal to the id marks the item as collected.
				if(PlayerPrefs.HasKey(chronofact.id))
				{
					facts[counter].SendMessage("UpdateCollectible",chronofact.id);
				}
				else
				{
					facts[counter].SendMessage("ShowBlank");
				}
				counter++;
			}
		}
		UIDraggablePanel dragpanel = factsPanel.GetComponentInChildren<UIDraggablePanel>();
		dragpanel.ResetPosition();
	}

	void UpdateNinjaScrolls()
	{
		int counter = 0;
		foreach(NinjaScroll scroll in CollectiblesManager.Instance.GetNinjaScrolls())
		{
			// Scrolls fill slots one to one in list order, so there must be at least as many
			// handlers as scrolls.
			scrolls[counter].scroll = scroll;
			if(PlayerPrefs.HasKey(scroll.id))
			{
				scrolls[counter].SendMessage("UpdateCollectible",scroll.id);
			}
			else
			{
				scrolls[counter].SendMessage("ShowBlank");
			}
			counter++;
		}
		UIDraggablePanel dragpanel = scrollsPanel.GetComponentInChildren<UIDraggablePanel>();
		dragpanel.ResetPosition();
	}
	
	void UpdateArtifacts()
	{
		int counter = 0;
		Debug.Log (CollectiblesManager.Instance.GetArtifacts().Count);
		foreach(Artifact artifact in CollectiblesManager.Instance.GetArtifacts())
		{
			artifacts[counter].artifact = artifact;
			if(PlayerPrefs.HasKey(artifact.id))
			{
				artifacts[counter].SendMessage("UpdateCollectible",artifact.id);
			}
			else
			{
				artifacts[counter].SendMessage("ShowBlank");
			}
			counter++;
		}
		UIDraggablePanel dragpanel = artifactsPanel.GetComponentInChildren<UIDraggablePanel>();
		dragpanel.ResetPosition();
	}
}
