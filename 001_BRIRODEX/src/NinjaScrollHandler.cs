/*
 * Shows a collectible scroll's text. Unless its parent is named "NinjaScrollPanel", it tweens to
 * its parent's origin and pauses play on start, then unpauses on "Close". Pausing zeroes the time
 * scale, stops enemies and pauses the camera follow. Closing clears sprite atlases, destroys the
 * object and unloads unused assets.
 */
using UnityEngine;
using System.Xml.Serialization;
using Holoville.HOTween;

public class NinjaScrollHandler : MonoBehaviour {

	public UILabel scrollText;
	public NinjaScroll scroll; //Kept for local storage


    // Use this for initialization
    void Start () {
    if(transform.parent.name != "NinjaScrollPanel") {
		HOTween.To(transform, 1f, "localPosition", Vector3.zero);
		PauseGame();
	}

    }
    
    // Update is called once per frame
    void Update () {

    }

	/// <summary>
	/// Pauses the game. 
	/// </summary>
	private void PauseGame() {
		Time.timeScale = 0f;
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
		Camera.main.GetComponent<CameraFollow>().TogglePause(true);
	}
	
	private void UnpauseGame() {
		Time.timeScale = 1f;
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
		Camera.main.GetComponent<CameraFollow>().TogglePause(false);
	}

	private void ShowBlank() {
		scrollText.text = "Find this scroll in \nWorld " + scroll.level;
	}



    
    private void HandleClick(string name) {
		switch(name) {
			case "Close":
				// This is the same parent-name check as in Start, so a scroll shown inside that
				// panel never paused and is not unpaused.
				if(transform.parent.name != "NinjaScrollPanel") {
					UnpauseGame();
				}

				//Forces the Unity garbage collector to get rid of atlases
				foreach (UISprite mat in GetComponentsInChildren<UISprite>()) {
					mat.atlas = null;
					Destroy(mat);
				}

				Destroy(gameObject);
				Resources.UnloadUnusedAssets();
				break;
			default:
				break;
		}
    }


	
	private void UpdateCollectible(string scrollID) {
		// Looks the scroll up by ID only when none is assigned, so a scroll set beforehand keeps
		// its own info.
		if(scroll == null) {
			scroll = CollectiblesManager.Instance.GetNinjaScroll(scrollID);
		}
		scrollText.text = scroll.info;
	}
	




}
