/*
 * Pooled pickup that bursts from its spawn point to a chosen resting spot, then either homes in on
 * the player or expires. SetPlayerReference, and SetTowerStatus where needed, must come before
 * ActivateAntimatter, because explosiveSpawn reads the player's transform. ActivateAntimatter
 * resets state, picks the target and starts an iTween move. Update waits for arrival, then counts
 * lifespan, pulling toward the player when a Magnet pref exists and otherwise deactivating after
 * seven seconds and clearing isUsed.
 */
using UnityEngine;

public class Antimatter : MonoBehaviour {
	
	public int m_InstanceID;
	/// <summary>
	/// True while the spawn move is still travelling; Update sets it false on arrival, which starts
	/// the lifespan and magnet logic.
	/// </summary>
	bool haltAnimation = true;
	private Vector3 originalPos;
	private GameObject player;
	/// <summary>
	/// Tween time passed to iTween.MoveUpdate when homing; it shrinks so the pull gets faster.
	/// </summary>
	private float speedCounter=3f;
	public bool isUsed;
	
	private bool hasMagnet;
	private float unReachableHeight = 3f;
	private bool inTower;
	private float lifespan;
	
	void Start () {
	
	
	}
	
	public void SetPlayerReference(GameObject playerChar)
	{
		player = playerChar;
	}
	
	public void SetTowerStatus(bool state)
	{
		inTower = state;	
	}
	
	/// <summary>
	/// Only sets hasMagnet to true; nothing here clears it on later activations.
	/// </summary>
	public void SetMagnet()
	{
		
		if(PlayerPrefs.HasKey("Magnet"))
		{	
			hasMagnet = true;
		}
	}
	
	public void ActivateAntimatter()
	{
		lifespan = 0;
		speedCounter = 3f;
		haltAnimation = true;
		collider.enabled = true;
		explosiveSpawn();
		SetMagnet();
	}
	// Update is called once per frame
	void Update () {
	
		if(!haltAnimation)
		{
			lifespan += Time.deltaTime;
			
		if(hasMagnet)
		{
			
				
			// Drops by 0.01 per frame, not per second, while it is above 0.01: starting from 3, it
			// is 2 after 100 frames.
			if(this.transform.position != player.transform.position + new Vector3(0,1f,0) && speedCounter > 0.01f)
			{
				speedCounter -= 0.01f;
			}
			
						
				iTween.MoveUpdate(gameObject,iTween.Hash("position",player.transform.position + new Vector3(0,1f,0), "time",speedCounter, "delay", 0f, "easetype", iTween.EaseType.easeInBack));
			
			
		}
		
		
			// The seven seconds count only from arrival. In the first level, when a tutorial
			// object exists, Combat Manager is told to recheck pickups before this one is hidden.
			if(lifespan >= 7 && hasMagnet == false)
			{
				if(Application.loadedLevelName == "Level 1-1")
				{
					GameObject tutorialRef = GameObject.FindGameObjectWithTag("Tutorial");
					
					if(tutorialRef != null)
					{
						if (this.gameObject.activeSelf)
						{
							GameObject mCombat = GameObject.Find("Combat Manager");
							mCombat.SendMessage("CheckPickups");
						}
					}
				}
				gameObject.SetActive(false);
				isUsed = false;
			}
		
		}
		//Check if we have reached the original position, if we have then just don't animate anymore
		else if(transform.position == originalPos)
		{
			// Unity's Vector3 equality is approximate, so this triggers once the tween has
			// essentially reached originalPos.
			haltAnimation = false;
		}
	}
	
	/// <summary>
	/// Picks originalPos in one of three cases, then tweens there at speed 4, or 7 in a tower.
	/// </summary>
	public void explosiveSpawn()
	{
		float xDisplacement=0;
		float zDisplacement = 0;
		
		
		if(inTower)
		{
		
			// In a tower the target is 10 units from the pickup toward the player, with jitter on
			// x and z, at player height plus 1.5.
			Vector3 normPlayer = Vector3.Normalize(player.transform.position - transform.position);
			
			xDisplacement = Random.Range(normPlayer.x - 8,normPlayer.x + 8);
			zDisplacement = Random.Range(-3.5f,3.5f);
			
			originalPos = new Vector3(transform.position.x + normPlayer.x*10+xDisplacement, player.transform.position.y + 1.5f, transform.position.z + normPlayer.z*10 + zDisplacement);
		}
		else
		if(transform.position.y < player.transform.position.y + 1.5f)
		{
			xDisplacement = Random.Range(-3.5f,3.5f);
			zDisplacement = Random.Range(-3.5f,3.5f);
			Vector3 endingPos = transform.position + new Vector3(xDisplacement, 0, zDisplacement);
			
			RaycastHit hit;
						// If a layer 9 or 17 collider lies within 15 units along the offset, the
						// offset is mirrored: (2, -1) becomes (-2, 1).
						if(Physics.Raycast(transform.position, Vector3.Normalize(endingPos - transform.position), out hit, 15))
						{	
							if((hit.collider.gameObject.layer == 9 || hit.collider.gameObject.layer == 17)) 
							{
								xDisplacement = xDisplacement * -1;
								zDisplacement = zDisplacement * -1;
							}
						}
			
			originalPos = transform.position + new Vector3(xDisplacement, 1.5f,zDisplacement);
		}
		else
		{
			xDisplacement = Random.Range(player.transform.forward.x,player.transform.forward.x+1);
			zDisplacement = Random.Range(-3.5f,3.5f);
			
			// At or above the player's height plus 1.5, the probe point lies 5 units opposite the
			// player's facing.
			Vector3 endingPos = new Vector3(transform.position.x + -player.transform.forward.x*5+xDisplacement, player.transform.position.y + 1.5f, transform.position.z + -player.transform.forward.z*5 + zDisplacement);
			
			RaycastHit hit;
			if(Physics.Raycast(transform.position, Vector3.Normalize(endingPos - transform.position), out hit, 15))
			{	
				if((hit.collider.gameObject.layer == 9 || hit.collider.gameObject.layer == 17)) 
				{
					xDisplacement = xDisplacement * -1;
					zDisplacement = zDisplacement * -1;
				}
			}
			
			// Casts down from 10 units above the probe point. Layer 8 ground higher than player
			// height plus 1.5 lifts the target to 1.5 above it.
			if(Physics.Raycast(endingPos + new Vector3(0,10,0), -Vector3.up, out hit, 15))
			{	
				if(hit.collider.gameObject.layer == 8)
				{
					if(hit.point.y > player.transform.position.y + 1.5f)
					{
						originalPos = new Vector3(transform.position.x + -player.transform.forward.x*5+xDisplacement, hit.point.y + 1.5f, transform.position.z + -player.transform.forward.z*5 + zDisplacement);
						
					
					}
					else
					{
						originalPos = new Vector3(transform.position.x + -player.transform.forward.x*5+xDisplacement, player.transform.position.y + 1.5f, transform.position.z + -player.transform.forward.z*5 + zDisplacement);
				
					}
				
				}
				else
				{
					originalPos = new Vector3(transform.position.x + -player.transform.forward.x*5+xDisplacement, player.transform.position.y + 1.5f, transform.position.z + -player.transform.forward.z*5 + zDisplacement);
				}
			}
			else
			{
				originalPos = new Vector3(transform.position.x + -player.transform.forward.x*5+xDisplacement, player.transform.position.y + 1.5f, transform.position.z + -player.transform.forward.z*5 + zDisplacement);
			}
			
		
		}
		
		float speed = 4f;
		
		if(inTower) {
			speed = 7f;
		}
		
		
		
		iTween.MoveTo(gameObject,iTween.Hash("position",originalPos, "speed", speed, "delay", 0f, "easetype", iTween.EaseType.linear));
	}
	
}
