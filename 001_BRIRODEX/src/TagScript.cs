using UnityEngine;

/// <summary>
/// Marks the child that an enemy or vehicle moves and turns (its model, or a tank's turret); the
/// owner finds it with GetComponentInChildren.
/// </summary>
public class TagScript : MonoBehaviour
{
}
