using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (no objects, empty PlayerPrefs, time 0) and the game's
/// singletons dropped, so each test starts as a first run of the game.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Host.Reset();
		foreach (Type type in typeof(ItemManager).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.FieldType == type && !field.IsLiteral && !field.IsInitOnly)
				{
					field.SetValue(null, null);
				}
			}
		}
	}
}
