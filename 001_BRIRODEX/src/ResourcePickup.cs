using UnityEngine;

/// <summary>
/// The spinning look of a resource drop (dark matter): restarted each time the pooled pickup is
/// dropped again.
/// </summary>
public class ResourcePickup : MonoBehaviour
{
	private const float SpinSpeed = 180f;
	private bool spinning;

	public void ActivateResource()
	{
		transform.rotation = Quaternion.identity;
		spinning = true;
	}

	void Update()
	{
		if (spinning)
		{
			transform.Rotate(new Vector3(0f, 1f, 0f), SpinSpeed * Time.deltaTime);
		}
	}

	void OnDisable()
	{
		spinning = false;
	}
}
