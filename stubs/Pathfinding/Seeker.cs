// Stand-in for the A* Pathfinding Project's Seeker (not rebuilt here): answers every path request with a straight path.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Path requester of an agent; no graph is kept, so a path is the straight line from start to end.</summary>
public class Seeker : MonoBehaviour
{
	internal Action<List<Vector3>> pathCallback;

	/// <summary>Answers at once: the path (start, end) goes to the agent's path callback.</summary>
	public void StartPath(Vector3 start, Vector3 end)
	{
		List<Vector3> path = new List<Vector3>();
		path.Add(start);
		path.Add(end);
		if (pathCallback != null)
		{
			pathCallback(path);
		}
	}
}
