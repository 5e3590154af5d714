/*
 * Brings a commander enemy through a portal once. The object disables itself at Start. After
 * reactivation, OpenPortal starts the portal loop and sets enter, and a second later Update spawns
 * the commander, wires its axe effect and artifact drop, and tweens it to the first child's
 * position. Landing closes the portal with sound and camera shake. The portal visuals are
 * destroyed two seconds later, and this object removes itself once the commander is gone.
 */
using UnityEngine;
using System.Collections;

public class PortalCommander : MonoBehaviour {
	public bool enter;
	private Vector3 spawnDirection;
	public Animation m_PortalSpawn;
	public GameObject m_Portal;
	public Animation portalAnim;
	public GameObject portalAnimObject;
	public GameObject attachArtifact;
	private GameObject commander;
	private GameObject spawnedCommander;
	private Vector3 enterPoint;
	private float spawnTimer;
	private float destroyTimer;
	private bool startToDestroy;
	
	public AudioSource enterSFX;
	public AudioSource landSFX;
	
	private CombatManager cManager;
	
	public GameObject HitAxeFX;
	
	
	// Use this for initialization
	void Start () {
		enterPoint = this.transform.GetChild(0).gameObject.transform.position;
		commander = Resources.Load("Characters/Ninja Enemy Commander") as GameObject;
		m_Portal.SetActive(false);
		// Because the object deactivates itself, Update does not run until something reactivates
		// it.
		this.gameObject.SetActive(false);
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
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
					// Spawns 2 below the portal and 1 ahead on z, turned 134 degrees about y.
					Vector3 spawnPos = this.transform.position + new Vector3(0,-2,1);
					GameObject newObject = Instantiate(commander, spawnPos, Quaternion.Euler(new Vector3(0,134,0))) as GameObject;
					spawnedCommander = newObject;
					spawnedCommander.GetComponent<EnemyCommander>().priv_axeFX = (GameObject)Instantiate(HitAxeFX);
					spawnedCommander.GetComponent<EnemyCommander>().priv_axeFX.name = "AxeEffect";
					spawnedCommander.GetComponent<EnemyCommander>().priv_axeFX.SetActive(false);
					spawnedCommander.GetComponent<EnemyCommander>().attachmentDrop = attachArtifact;
					spawnedCommander.GetComponent<EnemyCommander>().portal = true;

					iTween.MoveTo(spawnedCommander, iTween.Hash(
						"position", new Vector3(enterPoint.x, enterPoint.y, enterPoint.z),
						"speed", 40,
						"delay", 0,
						"easetype", iTween.EaseType.easeInSine));
					StopAllCoroutines();
					StartCoroutine(PlayPortalAnimation());
					enter = false;
					spawnedCommander.GetComponent<CommanderPathing>().SetIsJumping(true, 0, 0);
					// Registers the commander as the level's boss with the combat manager.
					cManager.lvlBoss = spawnedCommander;
				}
			}
		if(spawnedCommander != null)
		{
			// Arrival compares x and z only, borrowing the commander's own y, and startToDestroy
			// makes it run once.
			if(spawnedCommander.transform.position == new Vector3(enterPoint.x, spawnedCommander.transform.position.y,enterPoint.z) && !startToDestroy)
			{
				landSFX.Play();
				Camera.main.SendMessage("Shake",1.5f);
				portalAnim.Stop ("ANM_PortalArriveAl_Loop");
				portalAnim.Play ("ANM_PortalArriveAl_End");
				startToDestroy = true;
				spawnedCommander.GetComponent<EnemyCommander>().portal = false;
				spawnedCommander.GetComponent<CommanderPathing>().SetIsJumping(false, 0, 0);
			}
			
			if(startToDestroy)
				{
					destroyTimer += Time.deltaTime;
					// Two seconds after landing the portal visuals are destroyed; this component
					// stays until the commander is gone.
					if(destroyTimer >= 2.0f)
					{
						Destroy(portalAnimObject);
						Destroy(m_Portal);
					}
				}
		}
		else if(spawnedCommander == null && startToDestroy)
		{
			// Destroyed objects compare equal to null in Unity, so this runs once the commander
			// has been destroyed after landing.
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
