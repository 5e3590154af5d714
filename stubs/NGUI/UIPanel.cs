// Stand-in for NGUI's UIPanel, UIRoot, UIAnchor and UIStretch (NGUI is not rebuilt here): the layout components, holding the state the game sets and reads.
using UnityEngine;

/// <summary>Collects the widgets below it into one draw; enabled or not is its state.</summary>
public class UIPanel : MonoBehaviour
{
}

/// <summary>The top of a UI hierarchy, scaled for a fixed virtual screen height.</summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>The virtual screen height the UI was made for.</summary>
	public int manualHeight = 720;
}

/// <summary>Pins its object to a side of the screen seen by the UI camera.</summary>
public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

/// <summary>Stretches its object to the screen seen by the UI camera.</summary>
public class UIStretch : MonoBehaviour
{
	public Camera uiCamera;
}
