/*
 * Moves a projectile in a straight line and decides by layer what a hit does. Update advances it
 * along direction while isActive is set and disables it after projectileLife seconds.
 * OnTriggerEnter splits on m_isEnemy: enemy shots damage player-side targets, and player shots
 * damage enemies, towers or switches. PlayHitEffect then shows a single reused hit effect for the
 * projectile.
 */
using UnityEngine;

public class Projectiles : MonoBehaviour
{
	public float projectileSpeed = 15.0f;
	public float projectileLife = 5.0f;

	/// <summary>
	/// Not normalized here, so its length scales the travel speed.
	/// </summary>
	public Vector3 direction;
	/// <summary>
	/// Time.time at which the lifetime count starts, set in Start.
	/// </summary>
	public float life; 
	int m_Layer;
	int m_EnemyLayer;
	int m_PlayerLayer;
	int m_PlayerVehicleLayer;
	int m_ShootableObs;

	public bool m_isEnemy;
	
	public float damage;

	public bool isActive;

	public GameObject explosion;
	GameObject m_HitEffect;

	AudioSource m_HitSound;
	
	// Use this for initialization
	void Start () 
	{
		life = Time.time;
		// Layers by these fields: 14 projectiles, 15 enemies, 16 player, 17 shootable obstacles,
		// 20 player vehicle. The projectile itself goes on layer 14, which OnTriggerEnter ignores.
		m_Layer = 14;
		m_EnemyLayer = 15;
		m_PlayerLayer = 16;
		m_ShootableObs = 17;
		m_PlayerVehicleLayer = 20;
		gameObject.layer = m_Layer;
	}

	public void CleanUp()
	{
		if( m_HitEffect != null)
		{
			m_HitEffect.SetActive(false);
		}
	}

	
	// Update is called once per frame
	void Update () 
	{
		if ( isActive )
		{

			// For example, with projectileLife 5 and life set at 10.0, the projectile is disabled
			// on the first frame after 15.0.
			if ( (Time.time - life) > projectileLife )
			{
				gameObject.SetActive(false);
				isActive = false;
			}
			
			// At speed 15 and a 0.02 second frame, a unit direction moves 0.3 units.
			transform.position += direction * (Time.deltaTime * projectileSpeed);
		}
	}

	public void SetAudio(AudioSource hitSound)
	{
		m_HitSound = hitSound;
	}

	/// <summary>
	/// Creates the effect on first use, falling back to the Player weapon's hitEffect when no
	/// explosion is set, and attaches HideOnAnimFinish. Later hits move and replay the same
	/// instance, so a projectile shows at most one effect at a time. With objToTrack, the effect
	/// starts on that object and follows it through HideOnAnimFinish.
	/// </summary>
	void PlayHitEffect(GameObject objToTrack)
	{
		if( m_HitSound != null)
		{
			m_HitSound.Play();
		}

		if ( explosion == null )
		{
			explosion = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<Weapon>().hitEffect;
		}

		if ( m_HitEffect == null )
		{
			
			m_HitEffect = Instantiate ( explosion, transform.position, Quaternion.identity ) as GameObject;

			HideOnAnimFinish temp = m_HitEffect.gameObject.AddComponent<HideOnAnimFinish>();

			Animation anim = m_HitEffect.GetComponentInChildren<Animation>();
			temp.m_Animation = anim;
			if( gameObject.tag == "Gas" || gameObject.tag == "ParticleWeapon")
			{
			   temp.m_ParticleSystem = m_HitEffect.GetComponentInChildren<ParticleSystem>();
			}
			temp.EnableAnimFinish();

		}

		m_HitEffect.SetActive( true );
			
		if( objToTrack != null)
		{
			m_HitEffect.GetComponent<HideOnAnimFinish>().objToTrack = objToTrack;
			m_HitEffect.transform.position = objToTrack.transform.position;
		}
		else
		{
			m_HitEffect.transform.position = transform.position;
		}

		m_HitEffect.GetComponent<HideOnAnimFinish>().m_Animation.Stop();
		m_HitEffect.GetComponent<HideOnAnimFinish>().m_Animation.Play();
		// Gas and ParticleWeapon also restart their particle system, which was only looked up for
		// those tags.
		if( gameObject.tag == "Gas" || gameObject.tag == "ParticleWeapon")
		{
			m_HitEffect.GetComponent<HideOnAnimFinish>().m_ParticleSystem.Stop();
			m_HitEffect.GetComponent<HideOnAnimFinish>().m_ParticleSystem.Play();
		}
		m_HitEffect.GetComponent<HideOnAnimFinish>().EnableAnimFinish();

	}
	
	void OnTriggerEnter(Collider col)
	{
		// Only active projectiles react, and layers 14, 12 and 17 never count as a hit.
		if ( isActive )
		{
			//if not another bullet
			if ( col.gameObject.layer != 14 && col.gameObject.layer != 12 && col.gameObject.layer != 17 )
			{
				
				if ( m_isEnemy )
				{
					// Enemy shots ignore layers 15, 22 and 18. Any other layer ends the shot,
					// after damaging the player, player vehicle or VikingFemale where the layer
					// matches.
					if ( col.gameObject.layer != 15 && col.gameObject.layer != 22 && col.gameObject.layer != 18)
					{
						if ( col.gameObject.layer == m_PlayerLayer )
						{
							// A hit on an AstarAI that is already dead is ignored, and the
							// projectile keeps flying.
							if(col.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<AstarAI>() != null &&
							   col.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<AstarAI>().GetDeathStatus())
							{
								return;
							}

							// Rockets deal grenade damage, and other shots deal plain damage.
							if ( gameObject.tag == "Rocket" )
							{
								col.gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeGrenadeDamage", damage, SendMessageOptions.DontRequireReceiver);
							}
							else
							{
								col.gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
							}
						}
						
						if ( col.gameObject.layer == 20 )
						{
							col.gameObject.GetComponent<TriggerHelper_Tank>().toAttach.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
						}
						if ( col.gameObject.layer == 27 )
						{
							if ( gameObject.tag == "Rocket")
							{
								col.gameObject.GetComponent<VikingFemale>().TakeGrenadeDamage();
							}
							else
							{
								col.gameObject.GetComponent<VikingFemale>().TakeDamage(direction);
							}
						}
						
						//destroy the particle
						isActive = false;

						gameObject.SetActive(false);
						PlayHitEffect(null);
					}	
				}
				
				else
				{
					if ( col.gameObject.layer != 16 && col.gameObject.layer != 27 && col.gameObject.layer != 28 && col.gameObject.layer != 29)
					{
						// Player shots damage the struck object and, except for Gas, the root
						// object behind an EnemyInput.
						col.gameObject.transform.gameObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
						if( col.GetComponent<EnemyInput>() != null 
						   && gameObject.tag != "Gas")
						{
							col.GetComponent<EnemyInput>().rootObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
						}
						
						// Targets that are not towers end the shot according to its tag. A tower
						// ends it unless the tower is a prison, which lets the shot pass.
						TowerObject temp = col.transform.gameObject.GetComponent<TowerObject>();
						
						if ( temp == null )
						{
							
							// Gas stuns, stops emitting and clears isActive, but stays enabled.
							// Update then no longer moves it, and further triggers are ignored.
							if ( gameObject.tag == "Gas" )
							{
								if(col.GetComponent<EnemyInput>() != null)
								{
									col.GetComponent<EnemyInput>().rootObject.SendMessage("GasStun", damage, SendMessageOptions.DontRequireReceiver);
								}
								isActive = false;
								GetComponentInChildren<ParticleSystem>().Stop();
								PlayHitEffect(null);
							}
							else if ( gameObject.tag == "ParticleWeapon" )
							{
								isActive = false;
								GetComponentInChildren<ParticleSystem>().Stop();
								GetComponentInChildren<ParticleSystem>().Clear();
								
								gameObject.SetActive(false);
								
								//stick particle to the enemy
								PlayHitEffect(col.gameObject);
							}
							else
							{
								//destroy the particle
								isActive = false;
								
								gameObject.SetActive(false);
								
								//stick particle to the enemy
								PlayHitEffect(col.gameObject);
							}
						}
						else if (!temp.isPrison)
						{
							//destroy the particle
							isActive = false;
							
							gameObject.SetActive(false);
							
							PlayHitEffect(null);
						}
					}
					else if ( col.gameObject.layer == 27 )
					{
						col.gameObject.GetComponent<VikingFemale>().TakeDamage(direction);	
						gameObject.SetActive(false);						
						isActive = false;
						
						PlayHitEffect(null);
					}
					else if ( col.gameObject.layer == 28 || col.gameObject.layer == 29 )
					{
						// Layers 28 and 29 receive Activate instead of damage.
						col.gameObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
						gameObject.SetActive(false);
						isActive = false;
						
						PlayHitEffect(null);
					}
				}
			}
			else if ( col.gameObject.layer == 22)
			{
				if ( !m_isEnemy )
				{
					col.gameObject.transform.gameObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
					
					gameObject.SetActive(false);
					isActive = false;

					PlayHitEffect(null);
				}	
			}
			
		}
	}
}
