// Stand-in for NGUI's UICamera (NGUI is not rebuilt here): turns the mouse into UI events: raycasts from each event camera, sends OnPress/OnDrag/OnClick to the collider hit; getIsDragging() is this game's own addition.
using UnityEngine;

/// <summary>Put on a camera: the mouse over its colliders sends OnPress(bool), OnDrag(Vector2) and OnClick to their objects.</summary>
public class UICamera : MonoBehaviour
{
	const float DragThreshold = 4f;

	static Camera s_Current;
	static RaycastHit s_LastHit;
	static int s_Frame = -1;
	static int s_Processed = -1;
	static bool s_HitThisFrame;
	static bool s_Down;
	static bool s_Dragging;
	static GameObject s_Pressed;
	static Vector3 s_PressPos;
	static Vector3 s_LastPos;

	/// <summary>The event camera that last cast its ray (hit or not), as NGUI's Raycast leaves it.</summary>
	public static Camera currentCamera
	{
		get { return s_Current; }
	}

	/// <summary>The last hit under the mouse (empty when the mouse is over nothing).</summary>
	public static RaycastHit lastHit
	{
		get { return s_LastHit; }
	}

	/// <summary>True while the mouse button is held on a pressed object (NGUI drags the object pressed) and has moved past the drag threshold since the press.</summary>
	public bool getIsDragging()
	{
		return s_Dragging;
	}

	void Update()
	{
		int frame = Time.frameCount;
		if (frame != s_Frame)
		{
			s_Frame = frame;
			s_HitThisFrame = false;
		}
		Camera cam = GetComponent<Camera>();
		if (cam == null || !cam.enabled || s_HitThisFrame)
		{
			return;
		}
		RaycastHit hit;
		s_Current = cam;
		if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, 10000f, cam.cullingMask))
		{
			s_LastHit = hit;
			s_HitThisFrame = true;
		}
	}

	void LateUpdate()
	{
		if (s_Processed == s_Frame)
		{
			return;
		}
		s_Processed = s_Frame;
		if (!s_HitThisFrame)
		{
			s_LastHit = new RaycastHit();
		}
		GameObject hovered = s_LastHit.collider != null ? s_LastHit.collider.gameObject : null;
		Vector3 mouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			s_Down = true;
			s_Dragging = false;
			s_PressPos = mouse;
			s_Pressed = hovered;
			if (s_Pressed != null)
			{
				s_Pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (s_Down && Input.GetMouseButton(0))
		{
			if (!s_Dragging && s_Pressed != null && (mouse - s_PressPos).magnitude > DragThreshold)
			{
				s_Dragging = true;
			}
			if (s_Dragging && mouse != s_LastPos)
			{
				s_Pressed.SendMessage("OnDrag", new Vector2(mouse.x - s_LastPos.x, mouse.y - s_LastPos.y), SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (s_Down)
		{
			GameObject pressed = s_Pressed;
			bool clicked = !s_Dragging && pressed != null && pressed == hovered;
			s_Down = false;
			s_Dragging = false;
			s_Pressed = null;
			if (pressed != null)
			{
				pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				if (clicked)
				{
					pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		s_LastPos = mouse;
	}
}
