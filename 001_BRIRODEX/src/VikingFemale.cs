/*
 * A patrolling NPC built on AIPath. Update runs a per-frame state machine on its flags: frozen,
 * then alive and not blown, then blown, then dead. The alive branch patrols back and forth over
 * the child nodes of a path object. It flees from layer-15 colliders, or freezes in fear at a
 * giant. Taps, a 30 s melt, damage and grenades move it between states. Start must run first,
 * because it creates the effect objects and the AIPath target that every later step reads.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Seeker))]
[RequireComponent(typeof(InputManager))]
public class VikingFemale : AIPath
{
	/// <summary>
	/// This starts as the inspector template. Start replaces it with an instance at the origin, and
	/// RotateTowards only uses it to turn a rotation into a forward vector.
	/// </summary>
	public Transform transform_copy;

	public bool canRun = true;
	
	Vector3 refVelocity = Vector3.zero;

	public GameObject patrolPathParent;
	
	List <GameObject> patrolNodes; // A list with all the points in the patrol path
	Animation vikAnim;
	/// <summary>
	/// This indexes patrolNodes and moves up to the last node and back down to 0.
	/// </summary>
	int nodeCounter;
	bool switchRoute = false;
	Transform currentTarget;
	bool startTriggered = true;
	bool pausePatrol = false;
	/// <summary>
	/// Start seeds this with a random 0–8 value, so the first wait at the starting point varies per
	/// NPC.
	/// </summary>
	float pauseTimer = 0.0f;

	// Health variables
	public int HitsAllowed_Health;
	bool run;
	float runTimer = 0.0f;
	/// <summary>
	/// This is a world point, not a direction: 15 units from the threat, at the NPC's own height.
	/// </summary>
	private Vector3 runDirection;
	
	// Death blink variables
	public SkinnedMeshRenderer NPCMesh;
	/// <summary>
	/// Blinking starts at 1.25 s and the object is destroyed at 2.5 s.
	/// </summary>
	float diedTimer = 0.0f;
    bool doOnce = false;
    float blinkTimer = 0.0f;
    bool blink = false;

	float searchTimer = 0.0f;
	float moveTimer = 0.0f;

	// Boom variables
	bool boom = false;
	float boomTimer = 0.0f;

	public GameObject model;
	private InputManager input;
	float fearTimer = 0.0f;
	bool fear = false;
	/// <summary>
	/// After a fear reaction this blocks another one until resetTimer reaches 6 s.
	/// </summary>
	bool fearOnce = false;
	float resetTimer = 0.0f;
	/// <summary>
	/// This is the giant's position, which the NPC keeps facing while afraid.
	/// </summary>
	Vector3 objPos;

	
	// Frozen
	protected GameObject priv_iceFX;
	public GameObject iceBlockFx;
	public GameObject iceBreakFx;
	public GameObject iceBlockLoop;
	protected GameObject priv_iceBreak;
	protected GameObject priv_iceLoop;
	protected bool frozen;
	protected bool breakOut;
	/// <summary>
	/// This counts the seconds since freezing. The first second shows the ice block effect, and
	/// after that the loop effect.
	/// </summary>
	protected float switchTimer;
	/// <summary>
	/// The threshold is 1, so a single tap while frozen breaks out.
	/// </summary>
	protected int tapCount;
	float meltTimer = 0.0f;
	/// <summary>
	/// This counts time spent walking toward the current node. It is cleared on arrival or when a
	/// run ends at the 5-unit check.
	/// </summary>
	float failTimer = 0.0f;
	bool failed;
	
	
	public void Start () 
	{
		input = GetComponent<InputManager>();
		input.onTouchStart += OnTouchStart;
		
		vikAnim = GetComponentInChildren<Animation>();

		// INSTANCE: instantiating ice fx
		patrolNodes = new List <GameObject>();
		
		priv_iceFX = (GameObject)Instantiate(iceBlockFx);
		priv_iceFX.name = "FrozenFX";
		priv_iceFX.SetActive(false);
		
		priv_iceBreak = (GameObject)Instantiate(iceBreakFx);
		priv_iceBreak.name = "FrozenFX";
		priv_iceBreak.SetActive(false);
		
		priv_iceLoop = (GameObject)Instantiate(iceBlockLoop);
		priv_iceLoop.name = "FrozenLoopFX";
		priv_iceLoop.SetActive(false);
		
		if (patrolPathParent != null)
		{
			// Adding all children of the patrol path to the patrolNodes list
			foreach (Transform patrolNode in patrolPathParent.transform)
				patrolNodes.Add(patrolNode.gameObject);
		}
		else
		{
			// Stationary NPCs start Idle at a random time and speed, so they don't animate in
			// step.
			vikAnim["Idle"].time = Random.Range(0.0f, vikAnim["Idle"].length);
			vikAnim["Idle"].speed = Random.Range(0.48f, 0.52f);
		}
		
		// Targeting itself makes the first distance check 0, so the patrol starts by waiting on
		// pauseTimer in place.
		currentTarget = transform;
		
		pauseTimer = Random.Range(0.0f, 8.0f);

		transform_copy = Instantiate(transform_copy,new Vector3(0,0,0),Quaternion.identity) as Transform;
		// This is the AIPath target. Patrol and run only move this object, and pathing follows it.
		target = Instantiate(transform_copy, transform.position, Quaternion.identity) as Transform;

        vikAnim.Play("Idle");
		
		// The base Start runs after target exists.
		base.Start();
	}
	
	/// <summary>
	/// Any touch start counts. Touches while not frozen clear the count.
	/// </summary>
	protected void OnTouchStart(Gesture gesture)
	{
		if(frozen) 
		{
			tapCount++;
			if(tapCount >= 1) 
			{
				breakOut = true;
				tapCount = 0;
			}
		}
		else 
		{
			tapCount = 0;
		}
	}
	
	void OnDestroy()
	{
		// Each patrol node is destroyed with the NPC. With no path the list is empty.
		for(int i = 0; i < patrolNodes.Count; i++)
		{
			Destroy(patrolNodes[i]);
		}
		patrolNodes.Clear();
		patrolNodes.TrimExcess();
		patrolNodes = null;
		patrolPathParent = null;
	}
	
	/// <summary>
	/// Both true and false call TakeGrenadeDamage, so freezing costs a hit. If health stays above
	/// zero it sets boom, and the Blown branch only runs after the thaw.
	/// </summary>
	public void SetFrozen(bool state)
	{
		frozen = state;
		priv_iceBreak.SetActive(false);
		
		priv_iceBreak.transform.position = Vector3.zero;
		
		TakeGrenadeDamage();
	}
	
	// Update is called once per frame
	protected void Update ()
	{
		if(frozen) 
		{
			rvoController.Move(Vector3.zero);
			
			// Breaking out swaps the loop effect for the break effect at the NPC and resumes the
			// default clip. The return skips the rest of the frame.
			if(breakOut) 
			{
				priv_iceLoop.SetActive(false);
				priv_iceLoop.transform.position = Vector3.zero;
				priv_iceBreak.transform.position = transform.position;
				priv_iceBreak.SetActive(true);
				switchTimer = 0.0f;
				vikAnim.Play();
				frozen = false;
				breakOut = false;
				return;
			}
			
			switchTimer += Time.deltaTime;
			
			// Play ice block fx when first frozen for a second then switch to loop
			if(switchTimer < 1.0f)
			{
				priv_iceFX.transform.position = transform.position;
				priv_iceFX.SetActive(true);
			}
			else
			{
				priv_iceFX.SetActive(false);
				priv_iceFX.transform.position = Vector3.zero;
				
				priv_iceLoop.transform.position = transform.position;
				priv_iceLoop.SetActive(true);
			}
			
			// Make sure he doesn't walk around
			vikAnim.Stop();
			
			// Melt out of the ice after a while
			meltTimer += Time.deltaTime;
			if( meltTimer >= 30.0f )
			{
				breakOut = true;
				meltTimer = 0.0f;
            }
		}
		else
		{
			// The branches are ordered: alive and not blown, then blown, then dead once health
			// reaches zero or below.
			if( HitsAllowed_Health > 0 && boom == false )
			{
				// Resetting fear on once
				if(fearOnce)
				{ 
					resetTimer += Time.deltaTime;
					// resetTimer runs during the fear as well, so the 6 s count from fear start
					// includes the 2.5 s fear.
					if(resetTimer >= 6.0f)
					{
						fearOnce = false;
						resetTimer = 0.0f;
					}
				}
				
				if(fear)
				{
					fearTimer += Time.deltaTime;
					
					vikAnim.Play("Fear");
					
					// targetDirection is non-zero here, so RotateTowardsDirection faces objPos
					// directly.
					targetDirection = (Vector3.Normalize(objPos - transform.position));
					RotateTowardsDirection();
					rvoController.Move(Vector3.zero);
					
					if(fearTimer >= 2.5f)
					{
						fear = false;
						fearTimer = 0.0f;
					}
				}
				else
				{
					
					searchTimer += Time.deltaTime;
					moveTimer += Time.deltaTime;
					
					// Searches for the player if on patrol and every second
					if(searchTimer >= 1.0f && !run && patrolPathParent != null)
					{
						// Sphere that encompasses a radius around this object
						Collider[] colliders = Physics.OverlapSphere(transform.position, 10.0f);
						
						// This is compared with GameObject.layer, so 15 is a layer index here.
						int levelMask = 15;
						
						for(int i = 0; i < colliders.Length; i++) 
						{
							if(colliders[i].gameObject.layer == levelMask)
							{
								// Fear
								if(colliders[i].gameObject.GetComponent<EnemyInput>().rootObject.GetComponent<EnemyGiant>() != null && fearOnce == false)
								{
									fear = true;
									run = false;
									
									// The Fear clip is slowed to 0.1 speed.
									vikAnim["Fear"].speed = 0.1f;
									vikAnim.Play("Fear");
									
									objPos = colliders[i].gameObject.transform.position;
									
									// Target direction and force forward
									targetDirection = (Vector3.Normalize(objPos - transform.position));
									
									RotateTowardsDirection();
									
									rvoController.Move(Vector3.zero);
									
									fearOnce = true;
									return;
								}
								
								// Run
								if( !fear )
								{
									run = true;
									// Example: at (0,0,0) with the enemy at (3,0,4), the unit
									// vector away is (-0.6,0,-0.8), giving the point (-9,0,-12).
									runDirection = transform.position + (Vector3.Normalize(transform.position - colliders[i].gameObject.transform.position) * 15.0f);
									runDirection = new Vector3(runDirection.x, transform.position.y, runDirection.z);
									pausePatrol = true;
									// Setting i to the length ends the loop at the first match.
									i = colliders.Length;
								}
							}
						}
						
						searchTimer = 0.0f;
					}
					else if(searchTimer >= 1.0f && run)
					{
						bool canRestart = true;
						
						int levelMask = 15;
						
						// While running, the NPC checks once a second for layer-15 colliders
						// within 5 units. If there are none, it stops running.
						Collider[] collidersTwo = Physics.OverlapSphere(transform.position, 5.0f);
						for(int i = 0; i < collidersTwo.Length; i++) 
						{
							if(collidersTwo[i].gameObject.layer == levelMask)
							{
								canRestart = false;
								i = collidersTwo.Length;
							}
						}
						
						if(canRestart)
						{
							run = false;
							failTimer = 0.0f;
							if(patrolPathParent != null)
							patrolPathParent.transform.position = transform.position;
							currentTarget = transform;
							pausePatrol = false;
						}
						
						searchTimer = 0.0f;
					}
					
					if(!pausePatrol && patrolPathParent != null) 
					{
						// Fail timer for if he gets stuck	
						failTimer += Time.deltaTime;
						
						// After 10 s without reaching the node, Idle plays. The movement step
						// below then sends zero velocity, so the NPC stays put until failTimer is
						// cleared.
						if(failTimer >= 10.0f)
						{
							if(vikAnim.IsPlaying("Idle") == false)
								vikAnim.Play("Idle");
						}
						else
						{
							// The distance check is horizontal only, using the target at the NPC's
							// own height, and arrival is within 2 units.
							if(Vector3.Distance(transform.position, new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z)) <= 2)
							{
								failTimer = 0.0f;
								// This adds the fixed step on every frame. With a 0.02 step at 60
								// fps, 5 is reached after 250 frames, about 4.2 s.
								pauseTimer += Time.fixedDeltaTime;
								
								if(pauseTimer >= 5.0f)
								{
									// Checking if last node and to reverse course 
									if(nodeCounter >= patrolNodes.Count-1)
									{
										switchRoute = true;
									}
									else if (nodeCounter <= 0)
									{
										switchRoute = false;
									}
									
									// Switching between the patrol nodes
									if(switchRoute == false)
									{
										currentTarget = patrolNodes[nodeCounter].transform;
										nodeCounter++;
									}
									else
									{
										currentTarget = patrolNodes[nodeCounter].transform;
										nodeCounter = Mathf.Max(nodeCounter - 1, 0);
									}
									
									// Walking uses a speed of 4 and running uses 7.
									rvoController.maxSpeed = 4f;
									target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
									pauseTimer = 0.0f;
									
									if(vikAnim.IsPlaying("Walk") == false)
										vikAnim.Play("Walk");
								}
								else
								{
									if(vikAnim.IsPlaying("Idle") == false)
										vikAnim.Play("Idle");
								}
							}
						}
					}
					else if(run)
					{
						// An NPC without a path still plays Run, but the movement step below needs
						// a path, so it stays in place.
						rvoController.maxSpeed = 7.0f;
						target.position = runDirection;
						pauseTimer = 0.0f;
						
						if(vikAnim.IsPlaying("Run") == false)
							vikAnim.Play("Run");
						
						// The run ends within 1 unit of the run point.
						if(Vector3.Distance(transform.position, runDirection) <= 1.0f)
						{
							run = false;
							if(patrolPathParent != null)
							patrolPathParent.transform.position = transform.position;
							currentTarget = transform;
							pausePatrol = false;
						}
					}
					
					// Movement only happens while not idle and on a path. Every other case holds
					// position.
					if(vikAnim.IsPlaying("Idle") == false && patrolPathParent != null)
					{
						Vector3 vilMove = CalculateVelocity(transform.position);

						if(targetDirection != Vector3.zero)
						{
							RotateTowards(targetDirection);
							RotateTowardsDirection();
						}
						
						rvoController.Move(vilMove);
					}
					else
					{
						rvoController.Move(Vector3.zero);
					}
				}
			}
			else if(boom)
			{
				boomTimer += Time.deltaTime;
				RaycastHit hit;
				// The ray goes down up to 1000 units with mask 256. The model is set 0.5 above the
				// hit, and the root stays where it is.
				if(Physics.Raycast(vikAnim.gameObject.transform.position, new Vector3(0, -1, 0), out hit, 1000, 256))
				{
					vikAnim.gameObject.transform.position = new Vector3(vikAnim.gameObject.transform.position.x, (hit.point.y + 0.5f), vikAnim.gameObject.transform.position.z);
				}
				rvoController.Move(Vector3.zero);
				
				if(vikAnim.IsPlaying("Blown") == false)
					vikAnim.Play("Blown");
		
				if(boomTimer >= 4.0f)
				{
					boom = false;
					boomTimer = 0.0f;
					// After 4 s the model returns to the root's position.
					vikAnim.gameObject.transform.position = transform.position;
				}
			}
			else // Dead
			{
				rvoController.Move(Vector3.zero);
				RaycastHit hit;
				if(Physics.Raycast(vikAnim.gameObject.transform.position, new Vector3(0, -1, 0), out hit, 1000, 256))
				{
					vikAnim.gameObject.transform.position = new Vector3(vikAnim.gameObject.transform.position.x, (hit.point.y + 0.5f), vikAnim.gameObject.transform.position.z);
				}
				// The collider is disabled, so the dead NPC drops out of further overlap and ray
				// queries.
				collider.enabled = false;
				
				diedTimer += Time.deltaTime;
		
				if(doOnce == false)
				{
					vikAnim.Play("Death");
					doOnce = true;
				}
				if(diedTimer >= 1.25f)
				{
				    blinkTimer += Time.deltaTime;
				    if (blinkTimer >= 0.2f)
				    {
					    // blink starts false, so the first toggle hides the mesh. About six
					    // toggles happen between 1.25 s and 2.5 s.
					    NPCMesh.gameObject.SetActive(blink);
					    blink = !blink;
					    blinkTimer = 0.0f;
				    }
				}
				if(diedTimer >= 2.5f)
				{
					Destroy(gameObject);
				}
			}
		}			
	}
	
	/// <summary>
	/// This does not rotate tr. It only stores the look direction's forward vector in savedForward.
	/// </summary>
	protected override void RotateTowards (Vector3 dir) 
	{
		Quaternion targetRotation = tr.rotation;
		Quaternion lookRotation = Quaternion.LookRotation(dir);
		transform_copy.rotation = lookRotation;
		savedForward = transform_copy.forward;
	}
	
	/// <summary>
	/// When no direction is set, this falls back to the direction toward target, then snaps forward
	/// to it.
	/// </summary>
	public void RotateTowardsDirection () 
	{
		if (targetDirection == Vector3.zero)
		{
			targetDirection = Vector3.Normalize(target.position - tr.position);
		}
		transform.forward = targetDirection;
	}
	
	/// <summary>
	/// The argument is used as a world point, and the run point lies 15 units toward it. Hits are
	/// ignored while blown.
	/// </summary>
	public void TakeDamage(Vector3 direction)
	{
		if( boom == false )
		{
            rvoController.Move(Vector3.zero);
            HitsAllowed_Health--;
		    
		    run = true;
			runDirection = transform.position + (Vector3.Normalize(direction - transform.position) * 15.0f);
			runDirection = new Vector3(runDirection.x, transform.position.y, runDirection.z);
			pausePatrol = true;
		}
	}
	
	/// <summary>
	/// If the NPC is still alive after the hit, it is blown. If the hit leaves health at zero, the
	/// death branch follows directly.
	/// </summary>
	public void TakeGrenadeDamage()
	{
		if( boom == false )
		{
		    rvoController.Move(Vector3.zero);
			HitsAllowed_Health--;
			
			if(HitsAllowed_Health > 0)
				boom = true;
		}
	}
}
