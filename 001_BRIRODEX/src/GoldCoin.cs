using UnityEngine;

/// <summary>
/// A pooled gold coin drop: bursts to a random spot near where it dropped, then flies to the player
/// if the magnet is owned, or expires seven seconds after landing. Pickup does the collecting.
/// </summary>
public class GoldCoin : MonoBehaviour
{
	public int m_InstanceID;
	public bool isUsed;

	private const float Lifespan = 7f;
	private GameObject player;
	private bool hasMagnet;
	private bool inTower;
	private bool landed;
	private float lifespan;
	private float speedCounter = 3f;
	private Vector3 landingPos;

	public void SetPlayerReference(GameObject playerChar)
	{
		player = playerChar;
	}

	public void SetTowerStatus(bool state)
	{
		inTower = state;
	}

	public void SetMagnet()
	{
		if (PlayerPrefs.HasKey("Magnet"))
		{
			hasMagnet = true;
		}
	}

	/// <summary>
	/// Starts a fresh drop from the coin's current position.
	/// </summary>
	public void ActivateGoldCoin()
	{
		lifespan = 0;
		landed = false;
		speedCounter = 3f;
		collider.enabled = true;

		// Thrown higher out of towers, and a little further.
		float spread = inTower ? 6f : 3.5f;
		float height = inTower ? 3f : 1.5f;
		landingPos = transform.position + new Vector3(UnityEngine.Random.Range(-spread, spread), height, UnityEngine.Random.Range(-spread, spread));
		iTween.MoveTo(gameObject, iTween.Hash("position", landingPos, "speed", inTower ? 7f : 4f, "delay", 0f, "easetype", iTween.EaseType.linear));
		SetMagnet();
	}

	void Update()
	{
		if (!landed)
		{
			landed = transform.position == landingPos;
			return;
		}

		lifespan += Time.deltaTime;
		if (hasMagnet && player != null)
		{
			// The pull speeds up the longer the coin is chasing the player.
			speedCounter = Mathf.Max(0.5f, speedCounter - 0.01f);
			iTween.MoveUpdate(gameObject, iTween.Hash("position", player.transform.position + new Vector3(0, 1f, 0), "time", speedCounter, "delay", 0f, "easetype", iTween.EaseType.easeInBack));
		}
		else if (lifespan >= Lifespan)
		{
			gameObject.SetActive(false);
			isUsed = false;
		}
	}
}
