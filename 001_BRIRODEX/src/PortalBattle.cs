/*
 * Copies m_EnterPoint's world position into m_Position once, when Start runs.
 */
using UnityEngine;

public class PortalBattle : MonoBehaviour {
	
	public GameObject m_Portal;
	public Animation m_PortalSpawn;
	public Transform m_EnterPoint;
	public Vector3 m_Position;
	
	// Use this for initialization
	void Start () {
		m_Position = m_EnterPoint.position;
	}
}
