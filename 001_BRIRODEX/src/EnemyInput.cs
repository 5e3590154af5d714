using UnityEngine;

/// <summary>
/// Sits on an enemy's touch and hit collider, a child of the enemy, and names the enemy's root
/// object that hits, shocks and aggro messages are sent to.
/// </summary>
public class EnemyInput : MonoBehaviour
{
	public GameObject rootObject;

	void Awake()
	{
		// Without an inspector value the topmost parent is the enemy.
		if(rootObject == null)
		{
			Transform t = transform;
			while(t.parent != null)
				t = t.parent;
			rootObject = t.gameObject;
		}
	}
}
