using UnityEngine;
using System.Collections;

/// <summary>
/// On the main camera: shakes it for boss stomps. The position jitters; the rotation too unless
/// isFreezeRotation (set while CameraFollow drives the camera).
/// </summary>
public class CameraShake : MonoBehaviour
{
	public bool isFreezeRotation = true;

	private const float Amount = 0.3f;
	private const float Angle = 1.5f;

	public void ShakeDelayRelay(float delay, float duration)
	{
		StartCoroutine(ShakeAfter(delay, duration));
	}

	/// <summary>
	/// The "Shake" message the bosses and their portals send: a shake of that many seconds now.
	/// </summary>
	void Shake(float duration)
	{
		StartCoroutine(ShakeAfter(0f, duration));
	}

	IEnumerator ShakeAfter(float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		if (!enabled)
		{
			yield break;
		}

		Quaternion startRotation = transform.localRotation;
		float fEnd = Time.time + duration;
		while (Time.time < fEnd)
		{
			transform.position += new Vector3(UnityEngine.Random.Range(-Amount, Amount), UnityEngine.Random.Range(-Amount, Amount), UnityEngine.Random.Range(-Amount, Amount));
			if (!isFreezeRotation)
			{
				transform.localRotation = startRotation;
				transform.Rotate(new Vector3(0f, 0f, 1f), UnityEngine.Random.Range(-Angle, Angle));
			}
			yield return null;
		}
		if (!isFreezeRotation)
		{
			transform.localRotation = startRotation;
		}
	}
}
