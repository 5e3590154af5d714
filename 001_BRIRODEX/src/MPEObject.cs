/*
 * Base component for placeable editor objects. On Start it spawns a hidden name panel as a child.
 * CalcGridSpaces turns the BoxCollider size into a whole-cell footprint on the controller's grid
 * and swaps the X and Z counts when the object is turned sideways.
 */
using UnityEngine;

public class MPEObject : MonoBehaviour
{
	private MPEObjectData _data;
	public GameObject model;
	public GameObject namePanel;
	public string itemName;
	public string itemSpriteName;
	public string itemInfo;
	public int xSize = 2;
	public int zSize = 2;

	// Use this for initialization
	void Start ()
	{
		SpawnNamePanel();
	}
	
	public void CreateFromData(MPEObjectData data)
	{
	}
	
	protected void SpawnNamePanel()
	{
		namePanel = Instantiate(Resources.Load("HUD/NamePanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
		namePanel.gameObject.SetActive(false);
		namePanel.transform.parent = transform;
	}

	public void ClickHandler()
	{
	}

	public MPEObjectData data
	{
		get{ return _data; }
	}

	public virtual void CalcGridSpaces()
	{
		float tempSize = MPEController.instance.gridSize;
		BoxCollider tempColl = GetComponent<BoxCollider>();
		// The size and the grid step are both cut to int before dividing, and a remainder adds a
		// cell. Width 5 on grid 2 gives 5/2 = 2, then 3.
		int tempXSize = (int)tempColl.bounds.size.x / (int)tempSize;
		if (tempColl.bounds.size.x % tempSize != 0)
		{
			tempXSize++;
		}
		int tempZSize = (int)tempColl.bounds.size.z / (int)tempSize;
		if (tempColl.bounds.size.z % tempSize != 0)
		{
			tempZSize++;
		}
		
		Vector3 tempAngle = transform.rotation.eulerAngles;
		// A yaw near 90 or 270 degrees (within 30 either way) swaps the footprint axes.
		if ((tempAngle.y > 60 && tempAngle.y < 120) || (tempAngle.y > 240 && tempAngle.y < 300))
		{
			xSize = tempZSize;
			zSize = tempXSize;
		}
		else
		{
			xSize = tempXSize;
			zSize = tempZSize;
		}
	}
}
