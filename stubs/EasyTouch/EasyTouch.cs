// Stand-in for the EasyTouch gesture plugin (EasyTouch, Gesture): the host raises the two-finger gestures; no touch hardware here.
using System;
using UnityEngine;

/// <summary>A recognised gesture.</summary>
public class Gesture
{
	/// <summary>Change of the distance between the two fingers, in pixels.</summary>
	public float deltaPinch;
	/// <summary>Rotation of the two fingers, in degrees.</summary>
	public float twistAngle;
}

/// <summary>Gesture events. The Unity stand-in has no multi-touch, so the host calls Pinch/Twist to perform one.</summary>
public class EasyTouch : MonoBehaviour
{
	public static event Action<Gesture> On_PinchIn;
	public static event Action<Gesture> On_PinchOut;
	public static event Action<Gesture> On_Twist;

	/// <summary>The camera gestures are read through.</summary>
	public static Camera GetCamera()
	{
		return Camera.main;
	}

	/// <summary>For the host: fingers moved by delta pixels (negative closes them: pinch in; positive: pinch out).</summary>
	public static void Pinch(float delta)
	{
		Gesture g = new Gesture();
		g.deltaPinch = Math.Abs(delta);
		Action<Gesture> handler = delta < 0f ? On_PinchIn : On_PinchOut;
		if (handler != null)
		{
			handler(g);
		}
	}

	/// <summary>For the host: fingers turned by angle degrees.</summary>
	public static void Twist(float angle)
	{
		Gesture g = new Gesture();
		g.twistAngle = angle;
		if (On_Twist != null)
		{
			On_Twist(g);
		}
	}
}
