/*
 * Keeps a 2D array of occupancy flags for square cells on the ground plane. Initialize marks
 * border cells and cells under existing objects as filled, and must run before any fill, overlap
 * or placement call. Float x/z coordinates are turned into square indices, and each object's
 * footprint of xSize by zSize squares is centred on that square. PlaceInOpenSpot spirals outward
 * from a fixed start square until a footprint fits, then moves the object there and fills its
 * squares.
 */
using System;
using UnityEngine;

public class MPEGrid
{
	/// <summary>
	/// Set at the end of Initialize; the controller checks it before placing.
	/// </summary>
	public bool initialized;

	private MPEGridSquare[,] _grid;

	/// <summary>
	/// World corners from Initialize; only their differences set the array size, while square
	/// indices come from raw local coordinates.
	/// </summary>
	private float minXCoord;

	private float minZCoord;

	private float maxXCoord;

	private float maxZCoord;

	private float squareSize;

	private int minXSquare;

	private int minZSquare;

	private int maxXSquare;

	private int maxZSquare;

	/// <summary>
	/// Drops the array; afterwards only EmptyGridSquares tolerates the null grid.
	/// </summary>
	public void CleanUp()
	{
		this._grid = null;
	}

	/// <summary>
	/// Column count is the truncated width divided by the truncated square size, so a width of 300
	/// with square 5 gives 60 columns; squareSize must be at least 1.
	/// </summary>
	public void Initialize(Transform bottomLeft, Transform topRight, float square, int leftbound, int rightbound, int bottombound, int topbound, GameObject buildings, GameObject enemies, GameObject obstacles)
	{
		this.minXCoord = bottomLeft.position.x;
		this.minZCoord = bottomLeft.position.z;
		this.maxXCoord = topRight.position.x;
		this.maxZCoord = topRight.position.z;
		this.squareSize = square;
		this.minXSquare = 0;
		this.minZSquare = 0;
		this.maxXSquare = (int)(this.maxXCoord - this.minXCoord) / (int)this.squareSize;
		this.maxZSquare = (int)(this.maxZCoord - this.minZCoord) / (int)this.squareSize;
		this._grid = new MPEGridSquare[this.maxXSquare, this.maxZSquare];
		for (int i = this.minXSquare; i < this.maxXSquare; i++)
		{
			for (int j = this.minXSquare; j < this.maxZSquare; j++)
			{
				MPEGridSquare mpegridSquare = new MPEGridSquare();
				mpegridSquare.x = i;
				mpegridSquare.z = j;
				// Bounds are exclusive: with leftbound 5 and rightbound 55, columns 0 to 5 and 55
				// upward start filled.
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
		MPEObject[] buildingObjects = buildings.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject buildingObject in buildingObjects)
		{
			// Only buildings and obstacles whose name contains Clone are counted; every enemy is
			// counted.
			if (buildingObject.name.Contains("Clone"))
			{
				Vector3 buildingPosition = buildingObject.transform.localPosition;
				buildingObject.CalcGridSpaces();
				this.FillGridSquares(buildingPosition.x, buildingPosition.z, buildingObject);
			}
		}
		MPEObject[] enemyObjects = enemies.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject enemyObject in enemyObjects)
		{
			Vector3 enemyPosition = enemyObject.transform.localPosition;
			enemyObject.CalcGridSpaces();
			this.FillGridSquares(enemyPosition.x, enemyPosition.z, enemyObject);
		}
		MPEObject[] obstacleObjects = obstacles.GetComponentsInChildren<MPEObject>();
		foreach (MPEObject obstacleObject in obstacleObjects)
		{
			if (obstacleObject.name.Contains("Clone"))
			{
				Vector3 obstaclePosition = obstacleObject.transform.localPosition;
				obstacleObject.CalcGridSpaces();
				this.FillGridSquares(obstaclePosition.x, obstaclePosition.z, obstacleObject);
			}
		}
		this.initialized = true;
	}

	public void FillGridSquares(float xCoord, float zCoord, MPEObject mpeo)
	{
		// Truncates toward zero: 27.5 with square size 5 gives (27.5 - 2.5) / 5 = 5, and -3 gives
		// 0.
		int xSquare = (int)((xCoord - xCoord % this.squareSize) / this.squareSize);
		int zSquare = (int)((zCoord - zCoord % this.squareSize) / this.squareSize);
		this.FillGridSquares(xSquare, zSquare, mpeo);
	}

	public void FillGridSquares(int xSquare, int zSquare, MPEObject mpeo)
	{
		// The footprint is centred on the square: xSize 3 at index 10 covers 9 to 11, and xSize 2
		// covers 9 and 10. There are no bounds checks, so the footprint must lie inside the array.
		int firstX = xSquare - mpeo.xSize / 2;
		int endX = firstX + mpeo.xSize;
		int firstZ = zSquare - mpeo.zSize / 2;
		int endZ = firstZ + mpeo.zSize;
		for (int i = firstX; i < endX; i++)
		{
			for (int j = firstZ; j < endZ; j++)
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
		int firstX = xSquare - mpeo.xSize / 2;
		int endX = firstX + mpeo.xSize;
		int firstZ = zSquare - mpeo.zSize / 2;
		int endZ = firstZ + mpeo.zSize;
		// Returns early on a cleaned-up grid; the footprint computed above then goes unused.
		if (this._grid == null)
		{
			return;
		}
		for (int i = firstX; i < endX; i++)
		{
			for (int j = firstZ; j < endZ; j++)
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

	/// <summary>
	/// True if any square of the footprint is filled; the break leaves only the inner loop, but the
	/// result stays true.
	/// </summary>
	public bool IsOverlapping(int xSquare, int zSquare, MPEObject mpeo)
	{
		bool result = false;
		int firstX = xSquare - mpeo.xSize / 2;
		int endX = firstX + mpeo.xSize;
		int firstZ = zSquare - mpeo.zSize / 2;
		int endZ = firstZ + mpeo.zSize;
		for (int i = firstX; i < endX; i++)
		{
			for (int j = firstZ; j < endZ; j++)
			{
				MPEGridSquare mpegridSquare = this._grid[i, j];
				if (mpegridSquare.filled)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	public bool PlaceInOpenSpot(MPEObject mpeo, bool building = true)
	{
		bool found = false;
		bool outOfBounds = false;
		int stepsInRun = -1;
		int runLength = 1;
		int direction = 0;
		Vector2[] directions = new Vector2[]
		{
			new Vector2(1f, 0f),
			new Vector2(0f, 1f),
			new Vector2(-1f, 0f),
			new Vector2(0f, -1f)
		};
		mpeo.CalcGridSpaces();
		int xSquare = 53;
		int zSquare = 42;
		do
		{
			found = !this.IsOverlapping(xSquare, zSquare, mpeo);
			if (!found)
			{
				// Run lengths go 1, 1, 2, 2, 3, 3 and so on: from the start the search tries +x,
				// +z, -x twice, -z twice, then +x three times.
				stepsInRun++;
				if (stepsInRun == runLength)
				{
					stepsInRun = 0;
					direction++;
					if (direction == 2)
					{
						runLength++;
					}
					if (direction == 4)
					{
						runLength++;
						direction = 0;
					}
				}
				xSquare += (int)directions[direction].x;
				zSquare += (int)directions[direction].y;
				// The search ends once a candidate comes within 5 squares of an edge, and that
				// candidate is not tested.
				if (xSquare > this.maxXSquare - 5 || xSquare < this.minXSquare + 5 || zSquare > this.maxZSquare - 5 || zSquare < this.minZSquare + 5)
				{
					outOfBounds = true;
				}
			}
		}
		while (!found && !outOfBounds);
		if (found)
		{
			float xOffset = 0f;
			float zOffset = 0f;
			// Odd sizes get half a square added so the centre square of the footprint is centred:
			// xSize 3, square 5 and index 10 give x 52.5.
			if (mpeo.xSize % 2 != 0)
			{
				xOffset += this.squareSize / 2f;
			}
			if (mpeo.zSize % 2 != 0)
			{
				zOffset += this.squareSize / 2f;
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
				(float)xSquare * this.squareSize + xOffset,
				" ",
				(float)zSquare * this.squareSize + zOffset
			}));
			mpeo.transform.localPosition = new Vector3((float)xSquare * this.squareSize + xOffset, 0f, (float)zSquare * this.squareSize + zOffset);
			this.FillGridSquares(xSquare, zSquare, mpeo);
		}
		// On false, the object is not moved or reparented and no squares are filled.
		return found;
	}
}
