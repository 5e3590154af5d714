using UnityEngine;

/// <summary>
/// A building that can be shot down: base defences and generators in the missions, and the
/// player's buildings in a multiplayer raid. It takes the squad's shots until its health is gone,
/// then swaps its standing model for the rubble and takes its defenders down with it. A prison
/// takes no damage while its generators still shield it.
/// </summary>
public class TowerObject : MonoBehaviour
{
	public float m_MaxHealth = 500;
	/// <summary>
	/// The standing model; it is destroyed with the building, so a null value means destroyed.
	/// </summary>
	public GameObject liveObjects;
	/// <summary>
	/// The rubble, hidden until the building falls.
	/// </summary>
	public GameObject destroyedObjects;
	public bool isPrison;
	/// <summary>
	/// The defenders standing on the building.
	/// </summary>
	public Enemy[] m_Enemies = new Enemy[0];

	private const float SpotDistance = 20f;

	private float m_Health;
	private bool m_bDestroyed;
	private bool m_bUnderConstruction;
	private TutorialManager m_Tutorial;

	void Start()
	{
		if(m_Health <= 0)
			m_Health = m_MaxHealth;
		if(destroyedObjects != null)
			destroyedObjects.SetActive(false);
		for(int i = 0; i < m_Enemies.Length; i++)
		{
			if(m_Enemies[i] != null)
				m_Enemies[i].inTower = true;
		}
		GameObject tutorial = GameObject.FindGameObjectWithTag("Tutorial");
		if(tutorial != null)
			m_Tutorial = tutorial.GetComponent<TutorialManager>();
	}

	/// <summary>
	/// In the first mission's tutorial the bunker is spotted once the squad comes within
	/// SpotDistance of it.
	/// </summary>
	void Update()
	{
		if(m_Tutorial == null || !m_Tutorial.hasStarted || m_Tutorial.GetCurrentStep().m_Action != TutorialStep.TutorialAction.BunkerSpotted)
			return;
		GameObject leader = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer();
		if(leader != null && Vector3.Distance(leader.transform.position, transform.position) < SpotDistance)
			m_Tutorial.NextPage();
	}

	/// <summary>
	/// Health of a multiplayer building from its upgrade level.
	/// </summary>
	public void SetHealthMP(float health)
	{
		m_MaxHealth = health;
		m_Health = health;
	}

	/// <summary>
	/// A building being built or upgraded cannot be attacked and its defenders stand down.
	/// </summary>
	public void SetUpgradingorBuilding()
	{
		m_bUnderConstruction = true;
		for(int i = 0; i < m_Enemies.Length; i++)
		{
			if(m_Enemies[i] != null)
				m_Enemies[i].SetPause(true);
		}
	}

	public bool GetDestructionStatus()
	{
		return m_bDestroyed;
	}

	void TakeDamage(float damage)
	{
		if(m_bDestroyed || m_bUnderConstruction)
			return;
		PrisonEvents prison = GetComponent<PrisonEvents>();
		if(isPrison && prison != null && prison.IsShielded())
			return;
		m_Health -= damage;
		if(m_Health <= 0)
			DestroyTower();
	}

	void TakeGrenadeDamage(float damage)
	{
		TakeDamage(damage);
	}

	private void DestroyTower()
	{
		m_Health = 0;
		m_bDestroyed = true;
		if(m_Tutorial != null)
			m_Tutorial.ReportBunkerKilled();
		if(destroyedObjects != null)
			destroyedObjects.SetActive(true);
		if(liveObjects != null)
		{
			Destroy(liveObjects);
			liveObjects = null;
		}
		for(int i = 0; i < m_Enemies.Length; i++)
		{
			if(m_Enemies[i] != null)
			{
				m_Enemies[i].RemoveHealthBar();
				Destroy(m_Enemies[i].gameObject);
			}
		}
	}
}
