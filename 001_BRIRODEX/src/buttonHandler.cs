using UnityEngine;

/// <summary>
/// Forwards a click on its button (NGUI sends OnClick to the button's object) to the panel that
/// handles it, as HandleClick with the button's object name.
/// </summary>
public class buttonHandler : MonoBehaviour
{
	public GameObject panelController;

	void OnClick()
	{
		if (panelController != null)
		{
			panelController.SendMessage("HandleClick", gameObject.name);
		}
	}
}
