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
		// Without an inspector value the enemy is the nearest parent with a path follower (the
		// topmost one would be the level's "Enemies" container).
		if(rootObject == null)
		{
			Transform t = transform;
			while(t.parent != null && t.GetComponent<AIPath>() == null)
				t = t.parent;
			rootObject = t.gameObject;
		}
	}
}
