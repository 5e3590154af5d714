// Stand-in for the A* Pathfinding Project's AstarPath and Pathfinding.NNConstraint/NNInfo/Node (not rebuilt here): an open, walkable world.
using UnityEngine;
using Pathfinding;

/// <summary>The pathfinder. No graph is scanned: every point is walkable and is its own nearest node.</summary>
public class AstarPath
{
	private static readonly AstarPath s_Active = new AstarPath();
	private static readonly Node s_Node = new Node();

	public static AstarPath active
	{
		get { return s_Active; }
	}

	public NNInfo GetNearest(Vector3 position)
	{
		return GetNearest(position, NNConstraint.Default);
	}

	/// <summary>The nearest walkable node: the point itself.</summary>
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		return new NNInfo(s_Node, position);
	}

	/// <summary>Straight paths need no graph, so there is nothing to rescan in the bounds.</summary>
	public void UpdateGraphs(Bounds bounds)
	{
	}
}

namespace Pathfinding
{
	/// <summary>Which nodes a nearest-node query may answer with.</summary>
	public class NNConstraint
	{
		public static NNConstraint Default
		{
			get { return new NNConstraint(); }
		}
	}

	/// <summary>A graph node.</summary>
	public class Node
	{
		public bool Walkable
		{
			get { return true; }
		}
	}

	/// <summary>Answer of a nearest-node query (a struct, as in the library).</summary>
	public struct NNInfo
	{
		public Node node;
		public Vector3 clampedPosition;

		public NNInfo(Node node, Vector3 position)
		{
			this.node = node;
			clampedPosition = position;
		}

		public void RemoveReferences()
		{
			node = null;
		}
	}
}
