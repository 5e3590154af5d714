/*
 * Drives a top-down level editor. Update turns mouse input into camera panning over a ground
 * layer, dragging a grabbed structure into the PlacementManager, and taps that select, toggle or
 * clear a structure or obstacle; presses over the HUD are ignored. EasyTouch pinch and twist
 * events zoom and rotate the camera rig; they are subscribed in Start and removed in OnDestroy.
 * The controller owns an MPEGrid of occupied squares that is built in Start, and items added
 * before then are queued and placed afterwards. A store-selection flag locks the current selection
 * until the purchase is confirmed or cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MPEController : MonoBehaviour
{
	private float _lastActivity;

	/// <summary>
	/// Tracks the rig height as ZoomCamera sees it; Start replaces the 200 default with the level
	/// camera parent's y.
	/// </summary>
	private float _zoomLevel = 200f;

	public float maxZoom = 70f;

	/// <summary>
	/// maxZoom and minZoom bound _zoomLevel in ZoomCamera; Start overwrites minZoom with 20
	/// whatever the inspector holds.
	/// </summary>
	public float minZoom = 10f;

	/// <summary>
	/// Scroll limits for the container's world x and z; ScrollCamera and ZoomCamera shift each
	/// limit by the negated local y of the level camera.
	/// </summary>
	public float scrollMinX = -150f;

	public float scrollMaxX = 150f;

	public float scrollMinZ = -150f;

	public float scrollMaxZ = 150f;

	public Transform camContainer;

	/// <summary>
	/// Found by child name under camContainer in Start, as is _counterBalance below it, so that
	/// hierarchy must exist.
	/// </summary>
	private Transform _camRotate;

	private Transform _counterBalance;

	public Camera levelCam;

	private Vector3 _lastMousePos = Vector3.zero;

	/// <summary>
	/// Holds a screen position while a selected item is grabbed, and a ground hit point while
	/// panning.
	/// </summary>
	private Vector3 _dragStart = Vector3.zero;

	private bool _isDragging;

	/// <summary>
	/// Set once a press moves, so the following release is not treated as a tap; that release
	/// clears it again.
	/// </summary>
	private bool _didDrag;

	private Vector3 _camStartPos;

	private Vector3 _dragPos = Vector3.zero;

	private MPEGrid _grid = new MPEGrid();

	/// <summary>
	/// Items passed to AddTimeGuardian before the grid is initialized; Start drains it once grid
	/// setup is done.
	/// </summary>
	private ArrayList _delayedTGS = new ArrayList();

	public Camera hudCam;

	public MPEItemStore store;

	public MPESelectedUI selectUI;

	public MPEPlacementUI placementUI;

	private List<MPEObject> _placedObjects;

	public PlacementManager placement;

	public Transform enemies;

	public Transform buildings;

	public Transform obstacles;

	private MPEStructureItem _selectedObject;

	private bool _selectedGrab;

	/// <summary>
	/// While true, SelectObject, SelectObstacle and DeselectObject return without changes, keeping
	/// the store item selected.
	/// </summary>
	private bool _storeSelect;

	private MPEObstacle _selectedObstacle;

	public float gridSize = 5f;

	public Transform gridBL;

	public Transform gridTR;

	/// <summary>
	/// Square-index limits passed to MPEGrid.Initialize; squares at or beyond them start filled.
	/// </summary>
	public int leftBound;

	public int rightBound;

	public int bottomBound;

	public int topBound;

	public bool isPlacingStoreItem;

    public static bool isTutorial;

	private static MPEController _instance;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after the
	/// controller is destroyed.
	/// </summary>
	public static MPEController instance => MPEController._instance;

	/// <summary>
	/// Deselects, then resets the obstacle info on the selection boxes of an object named
	/// MPEditorHUD; each lookup is skipped when it comes back null.
	/// </summary>
	public void ClearSelected()
	{
		this.DeselectObject();
		GameObject editorHud = GameObject.Find("MPEditorHUD");
		if (editorHud != null)
		{
			GameObject selectionBoxes = editorHud.GetComponent<MPHUDManager>().selectionBoxes;
			if (selectionBoxes != null)
			{
				MPESelectedUI selectedUI = selectionBoxes.GetComponent<MPESelectedUI>();
				if (selectedUI != null)
				{
					selectedUI.ResetObstacleInfo();
					UnityEngine.Debug.Log("Reset!");
				}
			}
		}
	}

	public bool hasObjSelected()
	{
		return this._selectedObject != null;
	}

	private void Awake()
	{
		MPEController._instance = this;
	}

	private void Start()
	{
		this.minZoom = 20f;
		this._camRotate = this.camContainer.Find("RotateContainer");
		this._counterBalance = this._camRotate.Find("CounterBalance");
		this._grid = new MPEGrid();
		this._grid.Initialize(this.gridBL, this.gridTR, this.gridSize, this.leftBound, this.rightBound, this.bottomBound, this.topBound, this.buildings.gameObject, this.enemies.gameObject, this.obstacles.gameObject);
		// Drains the queue front-first, so items are placed in the order they were added; because
		// building is false, each one is parented under enemies.
		while (this._delayedTGS.Count > 0)
		{
			MPEStructureItem mpesi = (MPEStructureItem)this._delayedTGS[0];
			this._delayedTGS.RemoveAt(0);
			this._grid.PlaceInOpenSpot(mpesi, false);
		}
		// Zoom tracking starts from the current rig height so later clamps compare against the
		// real position.
		this._zoomLevel = this.levelCam.transform.parent.position.y;
		// Pinching in zooms out and pinching out zooms in.
		EasyTouch.On_PinchIn += this.ZoomCameraOut;
		EasyTouch.On_PinchOut += this.ZoomCameraIn;
		EasyTouch.On_Twist += this.RotateCamera;
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps a destroyed controller from receiving gesture events.
		EasyTouch.On_PinchIn -= this.ZoomCameraOut;
		EasyTouch.On_PinchOut -= this.ZoomCameraIn;
		EasyTouch.On_Twist -= this.RotateCamera;
		this._grid.CleanUp();
		MPEController._instance = null;
	}

	private void Update()
	{

		// On a press, a hit on mask 2048 through the HUD camera stops handling for this frame, so
		// the level under the HUD does not react.
		if (Input.GetMouseButtonDown(0))
		{
			Ray hudRay = this.hudCam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast(hudRay, out hitInfo, 500f, 2048))
			{
				return;
			}
			this._selectedGrab = false;
			// When something is already selected, pressing on that same object grabs it,
			// collecting any production first, instead of starting a pan.
			if (this._selectedObject)
			{
				Ray itemRay = this.levelCam.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(itemRay, out hitInfo, 500f))
				{
					bool isSelectable = false;
					if (hitInfo.transform.tag == "EditItem")
					{
						isSelectable = true;
					}
					else if (hitInfo.transform.tag.Contains("MP_"))
					{
						isSelectable = true;
					}
					else if (hitInfo.transform.tag == "Enemies")
					{
						isSelectable = true;
					}
					if (isSelectable && this._selectedObject == hitInfo.transform.gameObject.GetComponent<MPEStructureItem>())
					{
						if (hitInfo.transform.gameObject.GetComponent<ProductionCollection>() != null)
						{
							hitInfo.transform.gameObject.GetComponent<ProductionCollection>().CollectProduction();
						}
						this._selectedGrab = true;
						this._dragStart = Input.mousePosition;
					}
				}
			}
			// Otherwise a hit on ground mask 256 starts a camera pan, anchored at the world point
			// under the cursor.
			if (!this._selectedGrab)
			{
				Ray groundRay = this.levelCam.ScreenPointToRay(Input.mousePosition);
                LayerMask mask = 256;
                if (Physics.Raycast(groundRay, out hitInfo, 500f, mask))
				{
					this._isDragging = true;
					this._camStartPos = this.camContainer.position;
					this._dragStart = hitInfo.point;
					this._lastMousePos = Input.mousePosition;
				}
			}
		}
		else if (Input.GetMouseButton(0))
		{
			Ray hudRay = this.hudCam.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			if (Physics.Raycast(hudRay, out raycastHit, 500f, 2048))
			{
				return;
			}
			// The first frame the pointer leaves its press position turns the grab into a
			// placement drag handed to the PlacementManager; clearing _selectedGrab makes this run
			// once per press.
			if (this._selectedGrab && Input.mousePosition != this._dragStart)
			{
				this._dragStart = Vector3.zero;
				this._didDrag = true;
				this._selectedGrab = false;
				this.placement.SetSelectedObject(this._selectedObject.gameObject);
			}
			if (this._isDragging)
			{
				Ray groundRay = this.levelCam.ScreenPointToRay(Input.mousePosition);
                LayerMask mask = 256;
                if (Physics.Raycast(groundRay, out raycastHit, 500f, mask))
				{
					this._dragPos = raycastHit.point;
					// Pans only when the pointer has moved, and marks the press as a drag so the
					// release will not select.
					if (this._lastMousePos != Input.mousePosition)
					{
						this._lastMousePos = Input.mousePosition;
						this._didDrag = true;
						this.ScrollCamera();
					}
				}
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// A release without a drag counts as a tap: HUD taps are ignored, then the tag of the
			// hit object decides the selection.
			this._isDragging = false;
			if (!this._didDrag)
			{
				Ray hudRay = this.hudCam.ScreenPointToRay(Input.mousePosition);
				RaycastHit tapHit;
				if (Physics.Raycast(hudRay, out tapHit, 500f, 2048))
				{
					return;
				}
				Ray tapRay = this.levelCam.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(tapRay, out tapHit, 500f))
				{
					bool isSelectable = false;
					bool isObstacle = false;

					// In the tutorial, taps are swallowed unless the current step is SelectTM and
					// the tap hits an MP_Base object, which also advances the page; with no
					// MPTutorialManager object, taps proceed normally.
					if (isTutorial)
					{
                        GameObject tutorialObject = GameObject.Find("MPTutorialManager");
						if (tutorialObject!=null)
						{
							bool blockTap = true;
							if (tutorialObject.GetComponent<MPTutorialManager>().GetCurrentStep() != null)
							{
								MPTutorialStep.TutorialAction action = tutorialObject.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action;
								if (action == MPTutorialStep.TutorialAction.SelectTM)
								{
                                   
									if (tapHit.transform.tag == "MP_Base")
									{
										tutorialObject.GetComponent<MPTutorialManager>().NextPage();
										blockTap = false;
									}
								}
							}
							if (blockTap)
							{
								return;
							}
						}
					}
					// Tags EditItem, anything containing MP_, and Enemies count as structures, and
					// Obstacle is handled separately; any other hit clears the selection. Tapping
					// the item or obstacle that is already selected toggles it off.
					if (tapHit.transform.tag == "EditItem")
					{
						isSelectable = true;
					}
					else if (tapHit.transform.tag.Contains("MP_"))
					{
						isSelectable = true;
					}
					else if (tapHit.transform.tag == "Enemies")
					{
						isSelectable = true;
					}
					else if (tapHit.transform.tag == "Obstacle")
					{
						isObstacle = true;
					}
					if (isSelectable)
					{
						MPEStructureItem mpesi = tapHit.transform.gameObject.GetComponent<MPEStructureItem>();
						if (this._selectedObject == mpesi && this._selectedObject != null)
						{
							this.DeselectObject();
						}
						else
						{
							this.SelectObject(mpesi);
						}
					}
					else if (isObstacle)
					{
						MPEObstacle obstacle = tapHit.transform.gameObject.GetComponent<MPEObstacle>();
						if (this._selectedObstacle == obstacle && this._selectedObstacle != null)
						{
							this.DeselectObject();
						}
						else
						{
							this.SelectObstacle(obstacle);
						}
					}
					else
					{
						this.DeselectObject();
					}
				}
			}
			else
			{
				// A drag release only resets the flag and leaves the selection unchanged.
				this._didDrag = false;
			}
		}
	}

	/// <summary>
	/// Replaces any current selection, plays the item's selection sound, shows its grid and opens
	/// the select panel; does nothing during store selection. mpesi must be non-null.
	/// </summary>
	public void SelectObject(MPEStructureItem mpesi)
	{
		if (this._storeSelect)
		{
			return;
		}
		if (this._selectedObject != null || this._selectedObstacle != null)
		{
			this.DeselectObject();
		}
		this._selectedObject = mpesi;
		mpesi.PlaySelectedSound();
		this._selectedObject.ShowGrid(true);
		this.OpenSelectView(this._selectedObject);
	}

	/// <summary>
	/// Same as SelectObject for obstacles, but with no sound and no grid display.
	/// </summary>
	public void SelectObstacle(MPEObstacle mpeo)
	{
		if (this._storeSelect)
		{
			return;
		}
		if (this._selectedObject != null || this._selectedObstacle != null)
		{
			this.DeselectObject();
		}
		this._selectedObstacle = mpeo;
		this.OpenSelectView(this._selectedObstacle);
	}

	public MPEStructureItem GetSelectedObject()
	{
		return this._selectedObject;
	}

	/// <summary>
	/// Hides the grid of the selected structure, clears both selections and any grab, and hides the
	/// select panel; skipped entirely during store selection.
	/// </summary>
	public void DeselectObject()
	{
		if (this._storeSelect)
		{
			return;
		}
		if (this._selectedObject)
		{
			this._selectedObject.ShowGrid(false);
		}
		this._selectedObject = null;
		this._selectedObstacle = null;
		this._selectedGrab = false;
		this.CloseSelectView();
	}

	/// <summary>
	/// Pans the rig so the ground point under the press follows the pointer. Example: start
	/// (10,0,5) and current (12,0,5) give the offset (-2,0,0), which moves the rig 2 units along
	/// its local -x. Movement further past a limit is zeroed per axis, while movement back inside
	/// is kept.
	/// </summary>
	private void ScrollCamera()
	{
		Vector3 dragOffset = this._dragPos - this._dragStart;
		dragOffset.y = 0f;
		dragOffset *= -1f;
		float heightOffset = -1f * this.levelCam.transform.localPosition.y;
		if (this.camContainer.position.x >= this.scrollMaxX + heightOffset && dragOffset.x > 0f)
		{
			dragOffset.x = 0f;
		}
		else if (this.camContainer.position.x <= this.scrollMinX - heightOffset && dragOffset.x < 0f)
		{
			dragOffset.x = 0f;
		}
		if (this.camContainer.position.z >= this.scrollMaxZ + heightOffset && dragOffset.z > 0f)
		{
			dragOffset.z = 0f;
		}
		else if (this.camContainer.position.z <= this.scrollMinZ - heightOffset || this.camContainer.position.z <= -60f)
		{
			if (dragOffset.z < 0f)
			{
				dragOffset.z = 0f;
			}
		}
		this.camContainer.Translate(dragOffset);
		// Re-anchors the start to the point now under the cursor, so each frame moves the rig only
		// by that frame's change.
		Ray ray = this.levelCam.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
        LayerMask mask = 256;
        if (Physics.Raycast(ray, out raycastHit, 500f, mask))
		{
			this._dragStart = raycastHit.point;
		}
	}

	public void ZoomCameraIn(Gesture gesture)
	{
		// Pinch deltas are scaled by 0.25; a negative step moves the camera forward along its view
		// axis.
		float zoomStep = -Mathf.Abs(gesture.deltaPinch) * 0.25f;
		this.ZoomCamera(zoomStep);
	}

	public void ZoomCameraOut(Gesture gesture)
	{
		float zoomStep = Mathf.Abs(gesture.deltaPinch) * 0.25f;
		this.ZoomCamera(zoomStep);
	}

	/// <summary>
	/// Moves the camera along its local back axis by the clamped step, mirrors the result onto the
	/// counterbalance, then snaps the rig inside the height-adjusted scroll limits.
	/// </summary>
	private void ZoomCamera(float amount)
	{
		this._zoomLevel += amount;
		// Out-of-range steps are shortened to end at the limit, so the camera never steps past a
		// limit.
		if (this._zoomLevel < this.minZoom)
		{
			// Example: at level 25, a step of -10 drops the level to 15, so the step becomes -10 -
			// (15 - 20) = -5 and the level is set to 20.
			amount -= this._zoomLevel - this.minZoom;
			this._zoomLevel = this.minZoom;
		}
		if (this._zoomLevel > this.maxZoom)
		{
			amount -= this._zoomLevel - this.maxZoom;
			this._zoomLevel = this.maxZoom;
		}
		Transform camTransform = this.levelCam.transform;
		camTransform.Translate(Vector3.back * amount);
		Vector3 localPosition = camTransform.localPosition;
		// The counterbalance takes the camera's local position with x and z negated and y kept.
		this._counterBalance.localPosition = new Vector3(-localPosition.x, localPosition.y, -localPosition.z);
		float heightOffset = -1f * camTransform.localPosition.y;
		float clampedX = 0f;
		float clampedZ = 0f;
		Vector3 position = this.camContainer.position;
		if (position.x > this.scrollMaxX + heightOffset)
		{
			clampedX = this.scrollMaxX + heightOffset;
		}
		else if (position.x < this.scrollMinX - heightOffset)
		{
			clampedX = this.scrollMinX - heightOffset;
		}
		if (position.z >= this.scrollMaxZ + heightOffset)
		{
			clampedZ = this.scrollMaxZ + heightOffset;
		}
		else if (position.z <= this.scrollMinZ - heightOffset)
		{
			clampedZ = this.scrollMinZ - heightOffset;
		}
		// A clamped value of 0 counts as no change, so only the axes outside their limits are
		// rewritten.
		if (clampedX != 0f && clampedZ != 0f)
		{
			this.camContainer.position = new Vector3(clampedX, position.y, clampedZ);
		}
		else if (clampedX != 0f)
		{
			this.camContainer.position = new Vector3(clampedX, position.y, position.z);
		}
		else if (clampedZ != 0f)
		{
			this.camContainer.position = new Vector3(position.x, position.y, clampedZ);
		}
	}

	private void SnapToGameZoom()
	{
	}

	private void RotateCamera(Gesture gesture)
	{
		// Each twist event adds its angle to the RotateContainer's rotation around the y axis.
		Vector3 eulers = new Vector3(0f, gesture.twistAngle, 0f);
		this._camRotate.transform.Rotate(eulers);
	}

	public void OpenStore()
	{
	}

	public void CloseStore()
	{
	}

	public void OpenSelectView(MPEObject selectedObject)
	{
		this.selectUI.gameObject.SetActive(true);
		this.selectUI.SelectedObject = selectedObject;
	}

	public void CloseSelectView()
	{
		this.selectUI.gameObject.SetActive(false);
		// The panel keeps its last object reference, so that object's name panel is hidden as
		// well.
		if (this.selectUI.SelectedObject != null)
		{
			this.selectUI.SelectedObject.namePanel.SetActive(false);
		}
	}

	/// <summary>
	/// Queues the item while the grid is not initialized and places it right away otherwise; with
	/// building false, the item is parented under enemies.
	/// </summary>
	public void AddTimeGuardian(MPEStructureItem tg)
	{
		if (this._grid == null || !this.grid.initialized)
		{
			this._delayedTGS.Add(tg);
		}
		else
		{
			this.grid.PlaceInOpenSpot(tg, false);
		}
	}

	/// <summary>
	/// Frees the obstacle's grid squares using its local position, then destroys it. Destroy takes
	/// effect at the end of the frame, so the obstacle is first detached from its container and
	/// moved to the origin.
	/// </summary>
	public void DestroyObstacle(MPEObstacle mpeo)
	{
		this.DeselectObject();
		Vector3 localPosition = mpeo.transform.localPosition;
		this.grid.EmptyGridSquares(localPosition.x, localPosition.z, mpeo);
		mpeo.transform.parent = null;
		mpeo.transform.position = Vector3.zero;
		UnityEngine.Object.Destroy(mpeo.gameObject);
	}

	/// <summary>
	/// Deselects any previous item before the lock flag is set, then locks this store item in as
	/// the selection with its grid shown.
	/// </summary>
	public void SelectStoreObject(MPEStructureItem mpesi)
	{
		if (this._selectedObject != null)
		{
			this.DeselectObject();
		}
		this._selectedObject = mpesi;
		this._selectedObject.ShowGrid(true);
		this._storeSelect = true;
	}

	/// <summary>
	/// Releases the lock; by default it also deselects, otherwise the bought item stays selected.
	/// </summary>
	public void ConfirmStoreObjectPurchase(bool removeSelected = true)
	{
		this._storeSelect = false;
		if (removeSelected)
		{
			this.DeselectObject();
		}
	}

	/// <summary>
	/// Releases the lock and deselects, then frees the item's grid squares and destroys it the same
	/// way DestroyObstacle does. A store item must be selected.
	/// </summary>
	public void CancelStoreObjectPurchase()
	{
		this._storeSelect = false;
		MPEStructureItem storeItem = this._selectedObject;
		this.DeselectObject();
		Vector3 localPosition = storeItem.transform.localPosition;
		this.grid.EmptyGridSquares(localPosition.x, localPosition.z, storeItem);
		storeItem.transform.parent = null;
		storeItem.transform.position = Vector3.zero;
		UnityEngine.Object.Destroy(storeItem.gameObject);
	}

    public MPEGrid grid
    {
        get { return _grid; }
    }
}
