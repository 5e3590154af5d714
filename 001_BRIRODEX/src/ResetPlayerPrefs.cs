using UnityEngine;

/// <summary>
/// The flag is read nowhere in this class.
/// </summary>
public class ResetPlayerPrefs : MonoBehaviour {
	public bool resetPlayerPrefs = false;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
