// Stand-in for NGUI's NGUITools (NGUI is not rebuilt here): helper functions the game calls.
using UnityEngine;

/// <summary>NGUI helper functions.</summary>
public static class NGUITools
{
	/// <summary>Every component of the type on the active objects of the loaded scenes.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		Object[] found = Object.FindObjectsOfType(typeof(T));
		T[] result = new T[found.Length];
		for (int i = 0; i < found.Length; i++)
		{
			result[i] = (T)found[i];
		}
		return result;
	}
}
