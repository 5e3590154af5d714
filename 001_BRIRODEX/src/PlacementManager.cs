/*
 * Lets the player drag a structure over the ground and drop it on the placement grid.
 * SetSelectedObject starts a drag and frees the grid squares the structure held. Update moves it
 * while the left button is down and, on release, fills the grid at the drop point or sends it back
 * to its start.
 */
using UnityEngine;
using Pathfinding;

public class PlacementManager : MonoBehaviour
{
	public bool isDragging = false;
	public GameObject _ObjToDrag;
	private MPEStructureItem _dragStruct;
	
	private NNInfo node;
	
	private int framecount = 0;
	
	private float gridSize = 1.0f;
	
	private Vector3 _startingPos;
	
	// Use this for initialization
	void Start ()
	{
		// The grid spacing is read once from MPEController at start.
		gridSize = MPEController.instance.gridSize;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isDragging) {
			//Move the object around and keep it's position restricted to the ground
			if (Input.GetMouseButton (0)) {
				
				//Check to see if we're not hitting the Skip Button
				bool skipButtonOverride = false;
				Ray rayHit = EasyTouch.GetCamera().ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				
				Ray hudRay = GameObject.FindGameObjectWithTag("HUDCamera").GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(hudRay, out hit, 9999f, 0x800)){ //Bit Shift For HUD
					//This means we are hitting the Skip Button
					skipButtonOverride = true;
				}
				
				if (framecount % 6 == 0 && !skipButtonOverride) {
					if(Physics.Raycast(rayHit, out hit, 9999f, 0x518900)){
						
		
		
						UICamera uiCamera = null;
						if (UICamera.currentCamera != null) {
							uiCamera = UICamera.currentCamera.gameObject.GetComponent<UICamera>();
						}
						if (uiCamera != null) {
							
							// The structure stays put while the UI camera reports its own drag.
							if (!uiCamera.getIsDragging()) {
								
								
								if ((hit.collider.gameObject.layer == 8) || hit.collider.gameObject.layer == 12) { //Ground or Road
									
									// Snaps toward zero onto a grid line: with gridSize 1, an x of
									// 3.7 gives 3.0 and -3.7 gives -3.0, because C# % keeps the
									// sign of the dividend. An odd footprint then adds half a
									// cell, giving 3.5.
									float xTemp = hit.point.x - (hit.point.x % gridSize);
									float zTemp = hit.point.z - (hit.point.z % gridSize);
									
									//Set the Offsets so that we aren't placing the object on the center
									if (_dragStruct.xSize % 2 != 0) {
										xTemp = xTemp + gridSize / 2.0f;
									}
									
									if (_dragStruct.zSize % 2 != 0) {
										zTemp = zTemp + gridSize / 2.0f;
									}
									
									Vector3 locationPoint = new Vector3 (xTemp, hit.point.y, zTemp);
									
									_ObjToDrag.transform.localPosition = locationPoint;
									
									if (MPEController.instance.grid.IsOverlapping (locationPoint.x, locationPoint.z, _dragStruct)) {
										_dragStruct.SetBlocked ();
									} else {
										_dragStruct.SetClear ();
									}
								}
							}
						}
						
						
						
					}
				}
			} else {
				
				
				Vector3 newPos = _ObjToDrag.transform.localPosition;
				
				// An overlapping drop moves back and refills the squares that SetSelectedObject
				// emptied, so the grid holds the structure either way.
				if (MPEController.instance.grid.IsOverlapping (newPos.x, newPos.z, _dragStruct)) {
					_ObjToDrag.transform.localPosition = _startingPos;
					MPEController.instance.grid.FillGridSquares (_startingPos.x, _startingPos.z, _dragStruct);
					
					_dragStruct.SetClear ();
				} else {
					MPEController.instance.grid.FillGridSquares (newPos.x, newPos.z, _dragStruct);
					
					_dragStruct.PlayPlacementSound ();
				}
				
				isDragging = false;
				
				_ObjToDrag = null;
				
				_dragStruct = null;
				
				
			}
		}
	}
	
	public void SetSelectedObject (GameObject dragObject)
	{
		isDragging = true;
		
		_ObjToDrag = dragObject;
		
		_startingPos = new Vector3 (_ObjToDrag.transform.position.x, _ObjToDrag.transform.position.y, _ObjToDrag.transform.position.z);
		
		_dragStruct = _ObjToDrag.GetComponent<MPEStructureItem> ();
		
		// The current squares are emptied so that the release step in Update can fill them again,
		// either at the start or at the new spot.
		MPEController.instance.grid.EmptyGridSquares (_startingPos.x, _startingPos.z, _dragStruct);
	}
}
