using UnityEngine;

/// <summary>
/// The main camera's render quality, shadows and bloom each on or off; the debug menu asks it
/// (GetQuality, answered with DebugQuality) and changes it (ChangeQuality).
/// </summary>
public class QualityCamera : MonoBehaviour
{
	public bool shadows = true;
	public bool bloom = true;

	/// <summary>
	/// 3: shadows and bloom, 2: bloom only, 1: shadows only, 4: neither.
	/// </summary>
	void ChangeQuality(int quality)
	{
		shadows = quality == 3 || quality == 1;
		bloom = quality == 3 || quality == 2;
	}

	void GetQuality()
	{
		foreach(DebugMenu menu in FindObjectsOfType(typeof(DebugMenu)))
			menu.SendMessage("DebugQuality", (shadows ? 1 : 0) + (bloom ? 2 : 0));
	}
}
