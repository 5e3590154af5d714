/*
 * One grid cell, holding its x and z indices and an occupied flag.
 */
using UnityEngine;

public class MPEGridSquare
{
	public float x;

	public float z;

	public bool filled;
}
