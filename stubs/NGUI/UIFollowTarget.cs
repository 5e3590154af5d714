// Stand-in for UIFollowTarget of NGUI's HUDText add-on (not rebuilt here): keeps a UI element over a 3D target each LateUpdate, showing or hiding its children as the target goes on or off screen.
using UnityEngine;

/// <summary>Places its object on the UI camera where the game camera sees the target.</summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	/// <summary>Shown only while the target is off screen (an edge marker), instead of only while it is on screen.</summary>
	public bool disableIfVisible;

	bool m_Shown = true;

	void LateUpdate()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}
		Vector3 pos = gameCamera.WorldToScreenPoint(target.position);
		float w = Screen.width;
		float h = Screen.height;
		bool onScreen = pos.z > 0f && pos.x > 0f && pos.x < w && pos.y > 0f && pos.y < h;
		bool show = disableIfVisible ? !onScreen : onScreen;
		if (show != m_Shown)
		{
			m_Shown = show;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(show);
			}
		}
		if (show)
		{
			if (pos.z < 0f)
			{
				pos = new Vector3(w - pos.x, h - pos.y, -pos.z);
			}
			// At the UI camera's depth, kept within the screen edges.
			pos = new Vector3(Mathf.Min(w, Mathf.Max(0f, pos.x)), Mathf.Min(h, Mathf.Max(0f, pos.y)), 0f);
			transform.position = uiCamera.ScreenToWorldPoint(pos);
		}
	}
}
