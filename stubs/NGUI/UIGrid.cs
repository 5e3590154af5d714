// Stand-in for NGUI's UIGrid and UITable (NGUI is not rebuilt here): the grid lays its active children out in cells by setting their local positions.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays the active children out in rows (or columns) of fixed-size cells, at most maxPerLine a line.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Children in name order, else in child order.</summary>
	public bool sorted = false;
	/// <summary>Lay out again on the next Update.</summary>
	public bool repositionNow = false;

	bool m_Laid;

	void Start()
	{
		m_Laid = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the active children cell by cell from the grid's origin, x rightward and y downward (before Start: done at Start).</summary>
	public void Reposition()
	{
		if (!m_Laid)
		{
			repositionNow = true;
			return;
		}
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf)
			{
				children.Add(t);
			}
		}
		if (sorted)
		{
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		int x = 0;
		int y = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

/// <summary>A table of variable-size children (kept as the scene built it).</summary>
public class UITable : MonoBehaviour
{
}
