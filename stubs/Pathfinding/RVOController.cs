// Stand-in for the A* Pathfinding Project's RVOController (global and Pathfinding.RVO names; not rebuilt here): moves its object by velocity.
using UnityEngine;

/// <summary>
/// Local-avoidance mover. Move sets the desired velocity; each frame the object moves by it, capped at maxSpeed
/// (no other agents are avoided). A locked agent does not move. Derives from Pathfinding.RVO.RVOController so that
/// GetComponent finds it under both names.
/// </summary>
public class RVOController : Pathfinding.RVO.RVOController
{
	public float maxSpeed = 10f;
	public float height = 1f;
	public bool locked;
	public Vector3 desiredVelocity;
	private Vector3 m_Velocity;

	/// <summary>The velocity applied on the last frame.</summary>
	public Vector3 velocity
	{
		get { return m_Velocity; }
	}

	public void Move(Vector3 vel)
	{
		desiredVelocity = vel;
	}

	void Update()
	{
		Vector3 v = locked ? Vector3.zero : desiredVelocity;
		if (v.magnitude > maxSpeed)
		{
			v = v.normalized * maxSpeed;
		}
		m_Velocity = v;
		transform.position = transform.position + v * Time.deltaTime;
	}
}

namespace Pathfinding.RVO
{
	/// <summary>The library's name for the controller; the global RVOController does the work.</summary>
	public class RVOController : MonoBehaviour
	{
	}
}
