// Stand-in for the A* Pathfinding Project's AIPath (not rebuilt here): follows a straight path from the Seeker to its target.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path-following agent. The Seeker answers with a straight path (start, target); CalculateVelocity steers along
/// it at speed and calls OnTargetReached on arrival. The path is searched again every repathRate seconds while canSearch.
/// </summary>
public class AIPath : MonoBehaviour
{
	public float repathRate = 0.5f;
	public Transform target;
	public bool canSearch = true;
	public bool canMove = true;
	public float speed = 3f;
	public float turningSpeed = 5f;
	private const float SlowdownDistance = 0.6f;
	private const float PickNextWaypointDist = 2f;
	private const float EndReachedDistance = 0.2f;

	protected Seeker seeker;
	protected Transform tr;
	protected RVOController rvoController;
	protected Vector3 targetDirection;
	protected Vector3 savedForward;
	protected bool targetReached;

	private List<Vector3> m_Path;
	private int m_Waypoint;
	private float m_LastRepath = -9999f;

	protected virtual void Awake()
	{
		tr = transform;
		seeker = GetComponent<Seeker>();
		if (seeker == null)
		{
			seeker = gameObject.AddComponent<Seeker>();
		}
		seeker.pathCallback = OnPathComplete;
		rvoController = GetComponent<RVOController>();
	}

	protected virtual void Start()
	{
		TrySearchPath();
	}

	/// <summary>Searches now when searching is allowed and a target is set.</summary>
	public void TrySearchPath()
	{
		if (canSearch && target != null)
		{
			SearchPath();
		}
	}

	public virtual void SearchPath()
	{
		if (target == null || seeker == null)
		{
			return;
		}
		m_LastRepath = Time.time;
		seeker.StartPath(GetFeetPosition(), target.position);
	}

	private void OnPathComplete(List<Vector3> path)
	{
		m_Path = path;
		m_Waypoint = 0;
		targetReached = false;
	}

	public virtual void OnTargetReached()
	{
	}

	public virtual Vector3 GetFeetPosition()
	{
		return tr.position;
	}

	/// <summary>Moves the agent by its velocity each frame (through its RVOController when it has one).</summary>
	public virtual void Update()
	{
		if (!canMove)
		{
			return;
		}
		Vector3 dir = CalculateVelocity(GetFeetPosition());
		RotateTowards(targetDirection);
		if (rvoController != null)
		{
			rvoController.Move(dir);
		}
		else
		{
			tr.position = tr.position + dir * Time.deltaTime;
		}
	}

	/// <summary>The velocity toward the current waypoint, slowing down near the end; zero once the target is reached.</summary>
	protected Vector3 CalculateVelocity(Vector3 currentPosition)
	{
		if (canSearch && target != null && Time.time - m_LastRepath >= repathRate)
		{
			SearchPath();
		}
		if (m_Path == null || m_Path.Count == 0)
		{
			return Vector3.zero;
		}
		while (m_Waypoint < m_Path.Count - 1 && Flat(m_Path[m_Waypoint] - currentPosition).magnitude < PickNextWaypointDist)
		{
			m_Waypoint++;
		}
		Vector3 dir = Flat(m_Path[m_Waypoint] - currentPosition);
		float dist = dir.magnitude;
		targetDirection = dir;
		if (m_Waypoint == m_Path.Count - 1 && dist <= EndReachedDistance)
		{
			if (!targetReached)
			{
				targetReached = true;
				OnTargetReached();
			}
			return Vector3.zero;
		}
		float scale = speed;
		if (m_Waypoint == m_Path.Count - 1 && dist < SlowdownDistance)
		{
			scale = speed * dist / SlowdownDistance;
		}
		return dir / dist * scale;
	}

	private static Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	/// <summary>Turns the agent toward dir, turningSpeed per second, keeping only its yaw.</summary>
	protected virtual void RotateTowards(Vector3 dir)
	{
		if (dir == Vector3.zero)
		{
			return;
		}
		Quaternion rot = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
		Vector3 euler = rot.eulerAngles;
		euler.x = 0f;
		euler.z = 0f;
		tr.rotation = Quaternion.Euler(euler);
		savedForward = tr.forward;
	}
}
