using UnityEngine;

/// <summary>
/// Shop icon for one structure: sprite, name and price.
/// </summary>
public class MPEPurchaseItemIcon : MonoBehaviour
{
	private MPEStructureData _data;

	public UISprite itemIcon;
	public UILabel itemName;
	public UILabel price;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Fills nothing yet, and the purchase handler does nothing.
	/// </summary>
	public void BuildFromData(MPEStructureData data)
	{
	}
	
	public void PurchaseButtonPressed()
	{
	}
}
