using System;
using UnityEngine;

/// <summary>
/// Occupancy grid of square cells over the area between gridBL and gridTR; cell (0,0) sits at local
/// origin.
/// </summary>
public class MPEGrid
{
	public bool initialized;

	private MPEGridSquare[,] _grid;

	private float minXCoord;

	private float minZCoord;

	private float maxXCoord;

	private float maxZCoord;

	private float squareSize;

	private int minXSquare;

	private int minZSquare;

	private int maxXSquare;

	private int maxZSquare;

	public void CleanUp()
	{
		this._grid = null;
	}

	public void Initialize(Transform bottomLeft, Transform topRight, float square, int leftbound, int rightbound, int bottombound, int topbound, GameObject buildings, GameObject enemies, GameObject obstacles)
	{
		this.minXCoord = bottomLeft.position.x;
		this.minZCoord = bottomLeft.position.z;
		this.maxXCoord = topRight.position.x;
		this.maxZCoord = topRight.position.z;
		this.squareSize = square;
		this.minXSquare = 0;
		this.minZSquare = 0;
		// Casts each operand to int before dividing: a 303-wide area with squares of 5 gives 60
		// columns.
		this.maxXSquare = (int)(this.maxXCoord - this.minXCoord) / (int)this.squareSize;
		this.maxZSquare = (int)(this.maxZCoord - this.minZCoord) / (int)this.squareSize;
		this._grid = new MPEGridSquare[this.maxXSquare, this.maxZSquare];
		for (int i = this.minXSquare; i < this.maxXSquare; i++)
		{
			// Starts at minXSquare, which equals minZSquare since both are 0.
			for (int j = this.minXSquare; j < this.maxZSquare; j++)
			{
				MPEGridSquare mpegridSquare = new MPEGridSquare();
				mpegridSquare.x = (float)i;
				mpegridSquare.z = (float)j;
				// Cells on or beyond the bounds start filled, so nothing is placed there.
				if (i <= leftbound || i >= rightbound || j <= bottombound || j >= topbound)
				{
					mpegridSquare.filled = true;
				}
				else
				{
					mpegridSquare.filled = false;
				}
				this._grid[i, j] = mpegridSquare;
			}
		}
		MPEObject[] componentsInChildren = buildings.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject mpeobject in componentsInChildren)
		{
			// Only objects whose name contains Clone are marked as placed; enemies are marked
			// without that check.
			if (mpeobject.name.Contains("Clone"))
			{
				Vector3 localPosition = mpeobject.transform.localPosition;
				mpeobject.CalcGridSpaces();
				this.FillGridSquares(localPosition.x, localPosition.z, mpeobject);
			}
		}
		MPEObject[] componentsInChildren2 = enemies.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject mpeobject2 in componentsInChildren2)
		{
			Vector3 localPosition2 = mpeobject2.transform.localPosition;
			mpeobject2.CalcGridSpaces();
			this.FillGridSquares(localPosition2.x, localPosition2.z, mpeobject2);
		}
		MPEObject[] componentsInChildren3 = obstacles.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject mpeobject3 in componentsInChildren3)
		{
			if (mpeobject3.name.Contains("Clone"))
			{
				Vector3 localPosition3 = mpeobject3.transform.localPosition;
				mpeobject3.CalcGridSpaces();
				this.FillGridSquares(localPosition3.x, localPosition3.z, mpeobject3);
			}
		}
		this.initialized = true;
	}

	public void FillGridSquares(float xCoord, float zCoord, MPEObject mpeo)
	{
		// Snaps a local coordinate down to its cell index; with squares of 5, 23 gives cell 4.
		int xSquare = (int)((xCoord - xCoord % this.squareSize) / this.squareSize);
		int zSquare = (int)((zCoord - zCoord % this.squareSize) / this.squareSize);
		this.FillGridSquares(xSquare, zSquare, mpeo);
	}

	public void FillGridSquares(int xSquare, int zSquare, MPEObject mpeo)
	{
		// The footprint is centred on the cell: xSize 3 at cell 10 covers cells 9 to 11, xSize 2
		// covers 9 and 10.
		int num = xSquare - mpeo.xSize / 2;
		int num2 = num + mpeo.xSize;
		int num3 = zSquare - mpeo.zSize / 2;
		int num4 = num3 + mpeo.zSize;
		for (int i = num; i < num2; i++)
		{
			for (int j = num3; j < num4; j++)
			{
				MPEGridSquare mpegridSquare = this._grid[i, j];
				mpegridSquare.filled = true;
			}
		}
	}

	public void EmptyGridSquares(float xCoord, float zCoord, MPEObject mpeo)
	{
		int xSquare = (int)((xCoord - xCoord % this.squareSize) / this.squareSize);
		int zSquare = (int)((zCoord - zCoord % this.squareSize) / this.squareSize);
		this.EmptyGridSquares(xSquare, zSquare, mpeo);
	}

	public void EmptyGridSquares(int xSquare, int zSquare, MPEObject mpeo)
	{
		int num = xSquare - mpeo.xSize / 2;
		int num2 = num + mpeo.xSize;
		int num3 = zSquare - mpeo.zSize / 2;
		int num4 = num3 + mpeo.zSize;
		// Checked after the footprint maths so emptying after CleanUp does nothing.
		if (this._grid == null)
		{
			return;
		}
		for (int i = num; i < num2; i++)
		{
			for (int j = num3; j < num4; j++)
			{
				MPEGridSquare mpegridSquare = this._grid[i, j];
				mpegridSquare.filled = false;
			}
		}
	}

	public bool IsOverlapping(float xCoord, float zCoord, MPEObject mpeo)
	{
		int xSquare = (int)((xCoord - xCoord % this.squareSize) / this.squareSize);
		int zSquare = (int)((zCoord - zCoord % this.squareSize) / this.squareSize);
		return this.IsOverlapping(xSquare, zSquare, mpeo);
	}

	public bool IsOverlapping(int xSquare, int zSquare, MPEObject mpeo)
	{
		bool result = false;
		int num = xSquare - mpeo.xSize / 2;
		int num2 = num + mpeo.xSize;
		int num3 = zSquare - mpeo.zSize / 2;
		int num4 = num3 + mpeo.zSize;
		for (int i = num; i < num2; i++)
		{
			for (int j = num3; j < num4; j++)
			{
				MPEGridSquare mpegridSquare = this._grid[i, j];
				if (mpegridSquare.filled)
				{
					result = true;
					// This break leaves only the inner loop; the result is still true once set.
					break;
				}
			}
		}
		return result;
	}

	public bool PlaceInOpenSpot(MPEObject mpeo, bool building = true)
	{
		bool flag = false;
		bool flag2 = false;
		int num = -1;
		int num2 = 1;
		int num3 = 0;
		// Directions for a square spiral outward from the start cell: right, up, left, down.
		Vector2[] array = new Vector2[]
		{
			new Vector2(1f, 0f),
			new Vector2(0f, 1f),
			new Vector2(-1f, 0f),
			new Vector2(0f, -1f)
		};
		mpeo.CalcGridSpaces();
		// Search starts at cell (53, 42).
		int num4 = 53;
		int num5 = 42;
		do
		{
			flag = !this.IsOverlapping(num4, num5, mpeo);
			if (!flag)
			{
				num++;
				if (num == num2)
				{
					num = 0;
					num3++;
					// The run length grows after every second turn, giving runs 1,1,2,2,3,3 and so
					// on.
					if (num3 == 2)
					{
						num2++;
					}
					if (num3 == 4)
					{
						num2++;
						num3 = 0;
					}
				}
				num4 += (int)array[num3].x;
				num5 += (int)array[num3].y;
				// The search gives up once it reaches within 5 cells of the grid edge, and then
				// returns false without moving the object.
				if (num4 > this.maxXSquare - 5 || num4 < this.minXSquare + 5 || num5 > this.maxZSquare - 5 || num5 < this.minZSquare + 5)
				{
					flag2 = true;
				}
			}
		}
		while (!flag && !flag2);
		if (flag)
		{
			float num6 = 0f;
			float num7 = 0f;
			// Odd footprints are shifted half a square so the object sits on the centre of its
			// middle cell.
			if (mpeo.xSize % 2 != 0)
			{
				num6 += this.squareSize / 2f;
			}
			if (mpeo.zSize % 2 != 0)
			{
				num7 += this.squareSize / 2f;
			}
			if (building)
			{
				mpeo.transform.parent = MPEController.instance.buildings;
			}
			else
			{
				mpeo.transform.parent = MPEController.instance.enemies;
			}
			UnityEngine.Debug.Log(string.Concat(new object[]
			{
				(float)num4 * this.squareSize + num6,
				" ",
				(float)num5 * this.squareSize + num7
			}));
			mpeo.transform.localPosition = new Vector3((float)num4 * this.squareSize + num6, 0f, (float)num5 * this.squareSize + num7);
			this.FillGridSquares(num4, num5, mpeo);
		}
		return flag;
	}
}
