/*
 * Brings a vehicle enemy through a portal once. OpenPortal sets enter, and one second later Update
 * spawns the vehicle, copies health and drop settings onto it and slides it to the first child's x
 * and z. Arrival closes the portal and clears the vehicle's portal flag. The portal visuals are
 * destroyed two seconds later, and this object removes itself once the vehicle is gone.
 */
using UnityEngine;
using System.Collections;

public class PortalTank : MonoBehaviour {
	public bool enter;
	public int DarkMatterDropRate;
	public int DarkMatterValue;
	public int GoldDropRate;
	public int GoldValue;
	public float spawnedEnemyHealth;
	private Vector3 spawnDirection;
	public Animation m_PortalSpawn;
	public GameObject m_Portal;
	public Animation portalAnim;
	public GameObject portalAnimObject;
	private GameObject vehicle;
	private GameObject spawnedVehicle;
	private Vector3 enterPoint;
	private float spawnTimer;
	private float destroyTimer;
	private bool startToDestroy;
	
	public AudioSource enterSFX;
	
	// Use this for initialization
	void Start () {
		enterPoint = this.transform.GetChild(0).gameObject.transform.position;
		vehicle = Resources.Load("Characters/Vehicle") as GameObject;
		m_Portal.SetActive(false);
		// Update runs only after something reactivates this object.
		this.gameObject.SetActive(false);
	}
	
	IEnumerator PlayPortalAnimation()
	{
		m_Portal.SetActive(true);
		
		m_PortalSpawn.Stop();
		m_PortalSpawn.Play();
		enterSFX.Play();
		
		while(m_PortalSpawn.isPlaying)
		{
			yield return null;
		}
		
		m_Portal.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
			if(enter)
			{
			spawnTimer += Time.deltaTime;
			if(spawnTimer >= 1.0f)
				{
					// Spawns 3 to the left, 2 below and 2 ahead on z of the portal. For example, a
					// portal at (10, 5, 0) gives (7, 3, 2).
					Vector3 spawnPos = new Vector3(this.transform.position.x - 3, this.transform.position.y - 2, this.transform.position.z + 2);
					GameObject newObject = Instantiate(vehicle, spawnPos, Quaternion.Euler(new Vector3(0,134,0))) as GameObject;
					spawnedVehicle = newObject;
					
					VehicleEnemy enemyScript = spawnedVehicle.GetComponent<VehicleEnemy>();
					spawnedVehicle.GetComponent<VehiclePatrol>().portalTank = true;
					// Locks the vehicle out of player control and flags it as coming through a
					// portal until it arrives.
					enemyScript.controllable = VehicleEnemy.Controllable.No;
					enemyScript.portal = true;
					enemyScript.SetPortalVehicleHealth(spawnedEnemyHealth);
					enemyScript.darkMatterDropRate = DarkMatterDropRate;
					enemyScript.darkMatterValue = DarkMatterValue;
					enemyScript.goldDropRate = GoldDropRate;
					enemyScript.goldValue = GoldValue;
					
					
					// The target keeps the vehicle's spawn height, so only x and z change during
					// the slide.
					iTween.MoveTo(spawnedVehicle, iTween.Hash(
						"position", new Vector3(enterPoint.x, spawnedVehicle.transform.position.y, enterPoint.z),
						"speed", 8,
						"delay", 0,
						"easetype", iTween.EaseType.easeInSine));
					StopAllCoroutines();
					StartCoroutine(PlayPortalAnimation());
					enter = false;
				}
			}
		if(spawnedVehicle != null)
		{
			// Arrival ignores y and startToDestroy makes it fire once; it then clears the portal
			// flag on VehicleEnemy.
			if(spawnedVehicle.transform.position == new Vector3(enterPoint.x, spawnedVehicle.transform.position.y,enterPoint.z) && !startToDestroy)
			{
				portalAnim.Stop ("ANM_PortalArriveAl_Loop");
				portalAnim.Play ("ANM_PortalArriveAl_End");
				startToDestroy = true;
				spawnedVehicle.GetComponent<VehicleEnemy>().portal = false;
			}
			
			if(startToDestroy)
				{
					destroyTimer += Time.deltaTime;
					// After two seconds the portal visuals are removed; the object destroys itself
					// only once the vehicle is gone.
					if(destroyTimer >= 2.0f)
					{
						Destroy(portalAnimObject);
						Destroy(m_Portal);
					}
				}
		}
		else if(spawnedVehicle == null && startToDestroy)
		{
			Destroy(this.gameObject);	
		}
	}
	
	public void OpenPortal()
	{
		portalAnim.Play ("ANM_PortalArriveAl_Start");
		portalAnim.PlayQueued("ANM_PortalArriveAl_Loop");
		enter = true;
	}
}
