/*
 * Shows one artifact collectible, either as a blank "????" entry with its world or with its title,
 * world and a model prefab loaded from Resources. When created with no parent, it pauses the game
 * on Awake by setting time scale to 0 and pausing enemies and the camera. A "Close" click undoes
 * all three, destroys the panel and unloads unused assets.
 */
using UnityEngine;

public class ArtifactHandler : MonoBehaviour {
	
	public Artifact artifact;
	public GameObject artifactHolder;
	public UILabel levelLabel;
	public UILabel nameLabel;
	
	void Awake()
	{
		if(transform.parent == null)
		{
			//Pause Game
			Time.timeScale = 0;
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
			Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(true);
		}
	}
	
	void HandleClick(string name)
	{
		switch(name)
		{
		case "Close":
			ClosePanel();
			break;
		default:
			break;
		}
	}
	
	void ClosePanel()
	{
		Time.timeScale = 1;
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
		Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(false);
	
		// Each child sprite drops its atlas reference and is destroyed before the unused-asset
		// unload at the end.
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprites.Length; i++)
		{
			sprites[i].atlas = null;
			Destroy(sprites[i].gameObject);
		}
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void ShowBlank()
	{
		nameLabel.text = "????";
		// Requires artifact to be set already; CollectiblesPanelManager assigns it before sending
		// ShowBlank.
		levelLabel.text = "World " + artifact.level;
	}
	
	void UpdateCollectible(string artifactID)
	{
		//Fill in based on artifact Collectible
		Debug.Log("Updating Artifact");
		if(artifact == null)
		{
			artifact = CollectiblesManager.Instance.GetArtifact(artifactID);
		}
		// The holder must already have a child: that child's scale is copied to the replacement
		// model, which is loaded from HUD/artifacts/ plus the artifact's prefab name.
		Vector3 newScale = artifactHolder.transform.GetChild(0).localScale;
		Destroy(artifactHolder.transform.GetChild(0).gameObject);
		GameObject prefab = Resources.Load("HUD/artifacts/" + artifact.prefab) as GameObject;
		GameObject newProp = Instantiate(prefab,Vector3.zero,Quaternion.identity) as GameObject;
		
		newProp.transform.parent = artifactHolder.transform;
		newProp.transform.localPosition = new Vector3(3,-35,-1);
		newProp.transform.localScale = newScale;
		nameLabel.text = artifact.title;
		levelLabel.text = "World " + artifact.level;
	}
}
