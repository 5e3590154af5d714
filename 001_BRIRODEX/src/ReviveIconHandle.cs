using UnityEngine;

/// <summary>
/// Revive icon handled by this class ONLY
/// </summary>
public class ReviveIconHandle : MonoBehaviour {
	
	/// <summary>
	/// Link this to our 2d ui
	/// </summary>
	UIPanel thisPanel;
	
	/// <summary>
	/// Assign a player to this icon (by instantiating)
	/// </summary>
	public GameObject	player;
	
	/// <summary>
	/// Start the panel
	/// </summary>
	void Start ()
	{
		thisPanel = GetComponent<UIPanel>();	
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
	}
	
	/// <summary>
	/// Handle the event of a click
	/// </summary>
	/// <param name="name">Name of item that is x</param>
	void HandleClick(string name)
	{
		// Clicks are ignored while this icon's panel is disabled.
		if (thisPanel.enabled == true)
		{
			switch (name)
			{
			case "ReviveIconButton":
				// assign the character to the revival panel assets
				GameObject.FindGameObjectWithTag("HUDCamera").transform.GetComponentInChildren<HUDManager>().OpenRevival(player);
				break;
			}
		}
	}
}
