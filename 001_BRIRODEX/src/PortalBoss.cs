/*
 * Scripts a boss entrance and exit through a portal. OpenPortal shows the portal, SpawnBoss sets
 * enter after a second, and Update then instantiates the boss at a fixed point and tweens it 10
 * units toward the player. On arrival, SwipePlayer plays the roar and swipe, releases the camera
 * freeze and knocks players back. SendBossBack plays the hit and exit animations, hides the boss
 * and calls ClosePortal. ClosePortal ends the portal, slides the time gem pickup out, advances the
 * tutorial page and resumes gameplay.
 */
using UnityEngine;
using System.Collections;

public class PortalBoss : MonoBehaviour {
	public bool enter;
	public bool exit;
	private int count;
	public GameObject m_SwipeFX;
	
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
	private GameObject enemy;
	private GameObject spawnedEnemy;
	private Vector3 enterPoint;
	private Vector3 newPos;
	private float spawnTimer;
	private float destroyTimer;
	private bool startToDestroy;
	
	public AudioSource enterSFX;
	public AudioSource closeSFX;
	public AudioSource bossSFX;
	public AudioSource bossSFX2;
	private GameObject cm;
	private bool m_bisSpawned;
	private bool m_bisClosing;
	private bool bossEntered = false;
	
	
	// Use this for initialization
	void Start () {
		enterPoint = this.transform.position;	
		enemy = Resources.Load("Characters/Ninja Enemy Commander 2X") as GameObject;
		m_Portal.SetActive(false);
		portalAnimObject.SetActive(false);
		enterSFX.Stop();
		// Start overwrites any inspector value for spawnedEnemyHealth.
		spawnedEnemyHealth = 100000.0f;
		cm = GameObject.Find("Combat Manager");
	}
	
	IEnumerator PlayPortalAnimation()
	{
		m_Portal.SetActive(true);
		
		m_PortalSpawn.Stop();
		m_PortalSpawn.Play();
		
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
			// spawnTimer only counts while enter is set, so the boss appears about a second after
			// enter turns true, which is two seconds after SpawnBoss.
			if(spawnTimer >= 1.0f)
				{
					GameObject newObject = Instantiate(enemy, new Vector3(176.9422f, 6.326935f, 194.3151f), Quaternion.identity) as GameObject;
					spawnedEnemy = newObject;
					enterPoint = new Vector3(176.9422f, 6.326935f, 194.3151f);
					
					((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.Play("EntranceU");
					
					CombatManager cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
					Vector3 player = cManager.getNextPlayer().transform.position;
					player.y = enterPoint.y;
					// Aims 10 units from the fixed spawn point toward the player on a level plane.
					// For example, a player due +x gives newPos (186.9422, 0, 194.3151) once y is
					// zeroed below.
					spawnDirection = (player - enterPoint).normalized * 10;
					newPos = enterPoint + spawnDirection;
					
					spawnedEnemy.transform.LookAt(newPos);
					// LookAt runs before y is zeroed so the boss faces level, while the tween then
					// carries it down to y 0.
					newPos.y = 0;
					iTween.MoveTo(newObject, iTween.Hash(
						"position", newPos,
						"speed", 40,
						"delay", 0,
						"easetype", iTween.EaseType.easeInSine));
					
					StopAllCoroutines();
					StartCoroutine(PlayPortalAnimation());

					enter = false;
				}
			}
			
			//if newObject position is the same as newPos
			if(!m_bisSpawned && spawnedEnemy != null && spawnedEnemy.transform.position == newPos)
			{
				// m_bisSpawned makes this arrival sequence run once; the exact equality relies on
				// iTween ending precisely on newPos.
				m_bisSpawned=true;
				StartCoroutine(SwipePlayer());
				Camera.main.SendMessage("Shake",1.0f);
				((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.Play("Roar");
				((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.PlayQueued("AttackSwipe");
				((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.PlayQueued("BossLaugh");
				((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.PlayQueued("BossIdle");
			}
	}
	
	IEnumerator SwipePlayer()
	{
		Animation bossAnim = ((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation;
		bossSFX.Play();
		bossAnim.Play("Roar");
		while(bossAnim.IsPlaying("Roar"))
		{
			yield return null;
		}
		
		((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.Play("AttackSwipe");
		((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.PlayQueued("BossLaugh");
		((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation.PlayQueued("BossIdle");
		m_SwipeFX.transform.position = spawnedEnemy.transform.position;
		m_SwipeFX.SetActive(true);
		// The wait lets the swipe play before the camera freeze is released and players are
		// knocked back.
		yield return new WaitForSeconds(0.79f);
		Camera.main.GetComponent<GameplayCutsceneCamera>().RemoveFreeze();
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().KnockbackPlayers();
	}
	
	public void SendBossBack()
	{
		// Resetting newPos does not retrigger the arrival block, because m_bisSpawned stays true.
		newPos = enterPoint;
		StartCoroutine(WaitForBlownUp());
	}
	
	IEnumerator WaitForBlownUp()
	{
		Animation tempAnim = ((Transform)spawnedEnemy.transform.FindChild("AR_Walk")).animation;
				
		bossSFX2.Play();
		tempAnim.Play("GetHit");
		
		// Each loop polls isPlaying, so GetHit and then BossExitU play fully before the portal
		// opens.
		while(tempAnim.isPlaying)
		{
			yield return null;
		}
		
		tempAnim.Play("BossExitU");
		
		while(tempAnim.isPlaying)
		{
			yield return null;
		}
		
		m_Portal.SetActive(true);
		
		m_PortalSpawn.Stop();
		m_PortalSpawn.Play();
		
		// The boss is hidden, not destroyed, while the portal animation plays.
		spawnedEnemy.SetActive(false);
		
		while(m_PortalSpawn.isPlaying)
		{
			yield return null;
		}
		
		m_Portal.SetActive(true);
		ClosePortal();
	}
	
	public void SpawnBoss()
	{
		StartCoroutine(Boss());
	}
	
	IEnumerator Boss()
	{
		yield return new WaitForSeconds(1.0f);
		enter = true;
	}
	
	IEnumerator PortalClose()
	{
		portalAnim.Play("ANM_PortalArriveAl_End");
		enterSFX.Stop();
		closeSFX.Play();
		
		portalAnimObject.audio.Stop();
		while(portalAnim.isPlaying)
		{
			yield return null;
		}
		
		// Both lookups need a Tutorial-tagged object and an object named Pickup_TimeGem in the
		// scene.
		GameObject temp = GameObject.FindGameObjectWithTag("Tutorial");
		GameObject tempTut = GameObject.Find("Pickup_TimeGem");
		tempTut.gameObject.transform.parent = null;
		tempTut.transform.position = m_Portal.transform.position;
		spawnDirection = new Vector3(0,0,-6);
		// Slides the pickup 6 units toward -z from enterPoint at y 0. After a spawn, enterPoint is
		// the fixed spawn point, which gives (176.9422, 0, 188.3151).
		newPos = new Vector3(enterPoint.x + spawnDirection.x, 0, enterPoint.z + spawnDirection.z);
		iTween.MoveTo(tempTut, iTween.Hash(
			"position", newPos,
			"speed", 8,
			"delay", 0,
			"easetype", iTween.EaseType.easeInSine));
		temp.GetComponent<TutorialManager>().NextPage();
		Camera.main.GetComponent<GameplayCutsceneCamera>().ContinueGameplay();
		portalAnimObject.SetActive(false);
		
	}
	
	public void ClosePortal()
	{
		StartCoroutine(PortalClose());
	}
	
	public void OpenPortal()
	{
		StartCoroutine(PortalOpen());
	}
	
	IEnumerator PortalOpen()
	{
		enterSFX.Play();
		
		// The enter sound leads the portal visuals by 0.4 seconds, and the loop clip is queued
		// behind the start clip.
		yield return new WaitForSeconds(0.4f);
		portalAnimObject.SetActive(true);
		portalAnim.Play ("ANM_PortalArriveAl_Start");
		portalAnim.PlayQueued("ANM_PortalArriveAl_Loop");
	}
}
