/*
 * Fills one chronofact entry and can also act as a pop-up panel: ShowBlank shows a placeholder,
 * and UpdateCollectible swaps the model under itemBackground for the fact's prefab and fills the
 * labels. Facts whose id starts with "Artifact" get the artifact title style, and the clips of
 * their model's animation are collected and played in turn by a coroutine. When the object has no
 * parent, Awake pauses enemies and the camera. A "Close" click resumes them, destroys the panel's
 * sprites and the panel itself, and unloads unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChronoFactManager : MonoBehaviour 
{
	//Variables
	public UILabel nameTitle;
	public GameObject itemBackground;
	public UILabel itemInfo;
	public UILabel itemCreated;
	public UILabel itemYear;
	public UISprite titleSprite;
	public ChronoFact chrono;
	private List<GameObject> players;
	
	#region Artifact Spin
	Animation artifactAnimation;
	string[] animNames;
	#endregion
	
	void OnDestroy()
	{
		if(players != null)
		{
			players.Clear();
			players.TrimExcess();
		}
	}
	
	void Awake()
	{
		//Pause Game
		if(transform.parent == null)
		{
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
			Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(true);
		}
	}
	
	void Start () {}	
	void Update () {}	
	
	void HandleClick(string name)
	{
		//Handle Input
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
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
		Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(false);
		
		if(artifactAnimation != null)
			StopCoroutine("PlayAnims");
	
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprites.Length; i++)
		{
			sprites[i].atlas = null;
			Destroy(sprites[i].gameObject);
		}
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}
	
	void ShowBlank()
	{
		nameTitle.text = string.Empty;
		itemInfo.text = "Find this fact in \nWorld " + chrono.level;
		itemCreated.text = string.Empty;
		itemYear.text = "???";
	}
	
	void UpdateCollectible(string chronoID)
	{
		//Fill in based on chronofact Collectible
		if(chrono == null)
		{
			chrono = CollectiblesManager.Instance.GetChronoFact(chronoID);
		}
		nameTitle.text = chrono.title;
		
		// Ordinary facts keep the old model's scale; artifact models use unit scale instead.
		Vector3 newScale = itemBackground.transform.GetChild(0).localScale;
		Destroy(itemBackground.transform.GetChild(0).gameObject);
		GameObject itemPrefab = Resources.Load("HUD/Chronofacts/" + chrono.prefab) as GameObject;
		GameObject newItem = Instantiate(itemPrefab,Vector3.zero,Quaternion.identity) as GameObject;
		
		newItem.transform.parent = itemBackground.transform;
		newItem.transform.localPosition = new Vector3(0,0,-1);
		
		// The id is split on underscores and only its first piece is tested, so an id such as
		// "Artifact_x" takes the artifact path.
		string[] id = chrono.id.Split('_');
		if(id[0] == "Artifact")
		{
			//Artifact Objects
			newItem.transform.localScale = Vector3.one;
			titleSprite.spriteName = "artifacts_title";
			nameTitle.color = new Color(118f/255f,34f/255f,234f/255f);//Purple
			Debug.Log(newItem.transform.GetChild(0).name);
			// The new model must have this chain of three first children, ending in an object that
			// carries an Animation component.
			artifactAnimation = newItem.transform.GetChild(0).GetChild(0).GetChild(0).animation;
			GetArtifactAnims();
			StartCoroutine(PlayAnims());
		}
		else
		{
			//ChronoFacts
			newItem.transform.localScale = newScale;
		}
		itemInfo.text = chrono.info;
		itemCreated.text = chrono.created;
		itemYear.text = chrono.year;
	}
	
	void GetArtifactAnims()
	{
		// animNames is sized to GetClipCount and filled in the order the Animation enumerates its
		// states.
		int i = artifactAnimation.GetClipCount();
		animNames = new string[i];
		int j = 0;
		foreach(AnimationState anim in artifactAnimation)
		{
			animNames[j++] = anim.name;
		}
	}
	
	System.Collections.IEnumerator PlayAnims()
	{
		//Play First Animation
		artifactAnimation.Play(animNames[0]);
		Debug.Log("Playing " + animNames[0]);
		// Waits one frame at a time until the first clip stops, then switches to the second, so
		// the model needs at least two clips.
		while(artifactAnimation.IsPlaying(animNames[0]))
		{
			yield return null;
		}
		Debug.Log("Playing " + animNames[0]);
		artifactAnimation.Play(animNames[1]);
	}
}
