using UnityEngine;

/// <summary>
/// Click handler that reacts to "Play" but currently does nothing.
/// </summary>
public class KamcordTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void HandleClick(string name)
	{
		if(name == "Play")
		{
		}
	}
}
