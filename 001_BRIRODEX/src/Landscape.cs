using UnityEngine;

/// <summary>
/// Marks a level's terrain (tag "Landscape") for the debug menu.
/// </summary>
public class Landscape : MonoBehaviour
{
}
