using UnityEngine;

/// <summary>
/// Confirm and cancel buttons for placing an object.
/// </summary>
public class MPEPlacementUI : MonoBehaviour 
{
	public UIButton confirmButton;
	public UIButton cancelButton;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// No behaviour yet.
	/// </summary>
	public void ShowUIAtObject()
	{
	}
	
	public void ClickConfirm()
	{
	}
	public void ClickCancel()
	{
	}
}
