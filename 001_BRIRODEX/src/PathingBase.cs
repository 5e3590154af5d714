using UnityEngine;

/// <summary>
/// What the enemies' path followers share (EnemyPathing for soldiers and bosses, MonkeyPathing for
/// the robot monkeys): the states their enemy script sets, the clip for the state, and the walk to
/// target through the RVOController while nothing holds them.
/// </summary>
[RequireComponent(typeof(Seeker))]
public abstract class PathingBase : AIPath
{
	public Animation anim;
	public string lastAnim = string.Empty;
	public RVOController rvocont;
	/** Velocity below which the enemy counts as standing */
	public float sleepVelocity = 0.2f;

	protected bool isPaused;
	protected bool isFiring;
	protected bool isAttacking;
	protected bool isPatrolling;
	protected bool hasDied;
	protected bool isBlownUp;
	protected bool isStunned;
	protected bool inLove;
	protected bool isRunOver;
	protected bool isDebuffed;
	protected bool isSlowed;
	protected bool inBlackHole;
	protected bool isThrowing;
	protected bool isLaserAttack;
	protected bool isJumping;
	protected bool playOnce;
	protected float originalSpeed;
	protected Vector3 velocity = Vector3.zero;
	protected Vector3 seperationVelocity = Vector3.zero;

	protected override void Start()
	{
		rvocont = GetComponent<RVOController>();
		if(anim == null)
			anim = GetComponentInChildren<Animation>();
		originalSpeed = speed;
		// Each enemy walks to its own copy of the scene's "Player Target".
		if(target == null)
		{
			GameObject playerTarget = GameObject.Find("Player Target");
			if(playerTarget != null)
				target = Instantiate(playerTarget.transform, transform.position, Quaternion.identity) as Transform;
		}
		base.Start();
		PlayAnim("Idle");
	}

	/// <summary>
	/// Plays a clip unless it is the one already playing and records it as lastAnim.
	/// </summary>
	protected void PlayAnim(string clip)
	{
		if(clip == lastAnim)
			return;
		if(anim != null)
		{
			if(lastAnim != string.Empty)
				anim.Stop(lastAnim);
			anim.Play(clip);
		}
		lastAnim = clip;
	}

	public void SetPause(bool state)			{ isPaused = state; }
	public bool GetPause()						{ return isPaused; }
	public void SetFiringStatus(bool state)		{ isFiring = state; }
	public void SetAttackingStatus(bool state)	{ isAttacking = state; }
	public void SetPatrolStatus(bool state)		{ isPatrolling = state; }
	public void SetHasDied(bool state)			{ hasDied = state; }
	public bool GetDeathStatus()				{ return hasDied; }
	public bool GetBlownStatus()				{ return isBlownUp; }
	public bool GetStunned()					{ return isStunned; }
	public bool GetInLove()						{ return inLove; }
	public bool GetRunOver()					{ return isRunOver; }
	public bool GetDebuffStatus()				{ return isDebuffed; }
	public bool GetIsJumping()					{ return isJumping; }
	public void SetStunned(bool state)			{ isStunned = state; }
	public void SetInLove(bool state)			{ inLove = state; }
	public void SetRunOver(bool state)			{ isRunOver = state; }
	public void SetDebuff(bool state)			{ isDebuffed = state; }
	public void SetBlackHole(bool state)		{ inBlackHole = state; }
	public void SetThrow(bool state)			{ isThrowing = state; }
	public void SetLaserAttack(bool state)		{ isLaserAttack = state; }

	public void SetBlownUp(bool state)
	{
		isBlownUp = state;
		playOnce = false;
	}

	/// <summary>
	/// A slowed enemy walks at half speed until the slow ends.
	/// </summary>
	public void SetSlowed(bool state)
	{
		isSlowed = state;
		speed = state ? originalSpeed * 0.5f : originalSpeed;
	}

	/// <summary>
	/// Turns the body towards dir on the ground plane; a zero vector leaves the facing to the
	/// walking direction.
	/// </summary>
	public void RotateTowardsPlayer(Vector3 dir)
	{
		dir.y = 0;
		if(dir == Vector3.zero || hasDied || isStunned || inLove)
			return;
		Quaternion rot = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
		Vector3 euler = rot.eulerAngles;
		transform.rotation = Quaternion.Euler(new Vector3(0, euler.y, 0));
	}

	/// <summary>
	/// A killed enemy plays BlownDeath after a blast, else Death.
	/// </summary>
	protected virtual string DeathClip()
	{
		return isBlownUp || lastAnim == "BlownBack" ? "BlownDeath" : "Death";
	}

	/// <summary>
	/// Plays a boss attack or exposed idle clip when one is under way; soldiers and monkeys have none.
	/// </summary>
	protected virtual bool PlayBossClip()
	{
		return false;
	}

	/// <summary>
	/// Whether a boss attack holds the enemy in place.
	/// </summary>
	protected virtual bool BossHeld()
	{
		return false;
	}

	/// <summary>
	/// Lands a jump whose time is over; only EnemyPathing's jumps have one.
	/// </summary>
	protected virtual void UpdateJump()
	{
	}

	/// <summary>
	/// Animation first, by priority: dead, blown up, jumping, boss attacks, stunned or charmed,
	/// throwing, firing, walking, attack stance, idle. Then movement while nothing holds it.
	/// </summary>
	protected new void Update()
	{
		UpdateJump();
		bool moving = velocity.sqrMagnitude > sleepVelocity * sleepVelocity;
		if(hasDied)
		{
			// The script of the enemy waits for its death clip, so it is played once and kept.
			if(!playOnce && !lastAnim.EndsWith("Death"))
				PlayAnim(DeathClip());
			playOnce = true;
		}
		else if(isBlownUp)
		{
			PlayAnim("BlownBack");
		}
		else if(isJumping)
		{
			PlayAnim("Walk");
		}
		else if(PlayBossClip())
		{
		}
		else if(isStunned || inLove || isDebuffed || isRunOver || inBlackHole)
		{
			PlayAnim("Idle");
		}
		else if(isThrowing || isFiring || isLaserAttack)
		{
			PlayAnim(moving ? "WalkAttack" : "Attack");
			// A throw or a shot plays its clip once, then the stance comes back.
			if(anim != null && !anim.isPlaying)
			{
				isThrowing = false;
				isFiring = false;
			}
		}
		else if(moving)
		{
			PlayAnim("Walk");
		}
		else if(isAttacking)
		{
			PlayAnim("AttackStill");
		}
		else
		{
			PlayAnim("Idle");
		}

		bool held = isPaused || hasDied || isBlownUp || isJumping || isStunned || inLove || isRunOver || isDebuffed || inBlackHole || BossHeld();
		Vector3 vel = Vector3.zero;
		if(canMove && !held && target != null && Vector3.Distance(transform.position, target.position) > 2)
		{
			vel = CalculateVelocity(GetFeetPosition()) + seperationVelocity;
			if(targetDirection != Vector3.zero)
				RotateTowards(targetDirection);
			if(vel.sqrMagnitude <= sleepVelocity * sleepVelocity)
				vel = Vector3.zero;
		}
		if(rvocont != null)
		{
			rvocont.Move(vel);
			velocity = rvocont.velocity;
		}
		else
		{
			transform.position += vel * Time.deltaTime;
			velocity = vel;
		}
	}
}
