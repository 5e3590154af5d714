/*
 * Component whose OnEnable body is empty, so enabling it has no effect.
 */
using UnityEngine;

public class DestroyOnAnimFinish : MonoBehaviour
{
	void OnEnable()
	{
	}
}
