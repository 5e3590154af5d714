using UnityEngine;

public class CenterOnObject : MonoBehaviour {

	public UIDraggablePanel dragPanel;
	public int yOffset;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnClick()
	{
		// Panel's desired position -- make it relative to the parent.
		Vector3 offset = dragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
		
		// Spring the panel to this position
		SpringPanel.Begin(dragPanel.gameObject, -offset + new Vector3(0f, yOffset, 0f), 8f);
	}
}
