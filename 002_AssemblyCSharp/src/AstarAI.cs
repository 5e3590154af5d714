/*
 * Drives one squad character along an A* path. Each frame, Update picks a single animation state
 * from a fixed priority of flags: frozen, astral attack, blown up, died, walking to the end,
 * portal exit, firing, attacking and idle. It then steers through the RVO controller, adding a
 * separation push away from nearby party members. Other scripts change that state through the Set
 * methods, and Update does nothing until GetTargetFormation has raised bStarted for this
 * character. The party list built in Start holds the player-tagged object first and up to three
 * named companions, and the formation, separation and group-turning code index it by slot with
 * entry 0 as leader.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// Seeker is required because the AIPath base class plans its paths through it. Each character ends
/// up with its own target Transform, which the formation and path methods move.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class AstarAI : AIPath {
    /** Animation component */
	public Animation anim;
    /// <summary>
    /// Spawned by OnTargetReached at the character's position; may be left unset.
    /// </summary>
    public GameObject endOfPathEffect;
    /** Character's group **/
    private List<GameObject> party = null;
    /// <summary>
    /// Time.time at the moment the character last switched into idle, stamped near the end of
    /// Update.
    /// </summary>
    private float fIdleTime = 0;

    /// <summary>
    /// Assigned a prefab in the inspector; Start replaces it with a private instance used only as a
    /// rotation scratch object: RotateTowards aims it, savedForward is read from it, and Update
    /// converts velocity into its local space.
    /// </summary>
    public Transform transform_copy;
    /// <summary>
    /// True while Update is steering toward a target more than 2 units away; other members read it
    /// through GetMovementStatus.
    /// </summary>
    protected bool stillMoving = false;

    /// <summary>
    /// Gate for Update; stays false until GetTargetFormation runs for this character, so a freshly
    /// spawned unit stands still until its first formation order.
    /// </summary>
    private bool bStarted = false;

    /// <summary>
    /// isIdle is the current idle state; isIdling marks that the Idle clip time was already
    /// randomised for this idle spell and is cleared whenever isIdle is false.
    /// </summary>
    private bool isIdle = false;
    private bool inVehicle = false;
    private bool isIdling = false;
    private bool isFiring = false;
    private bool isAttacking = false;
    private bool isBlownUp = false;
    private bool isAstralAttack = false;
    private bool hasDied = false;
    /// <summary>
    /// Keeps one-shot clips (blown-up and death sequences, the first attack pose) from restarting
    /// every frame; cleared whenever the character walks, fires, idles or leaves an astral attack.
    /// </summary>
    private bool playOnce = false;
    private bool doOnce = false;
    private bool isPaused = false;

    /// <summary>
    /// Seconds spent standing still while attacking; at 2.5 the attack pose blends back to Idle.
    /// </summary>
    private float attackToIdleTimer = 0;

	/// <summary>
	/// Seconds of boosted travel; it only counts on frames where the character is actually moving
	/// toward a distant target, and the boost ends at 20.
	/// </summary>
	private float speedBoostTimer;
	private bool speedBoost;
	/// <summary>
	/// Base speed captured in Start before base.Start runs, restored whenever the boost is off or
	/// expires.
	/// </summary>
	private float originalSpeed;
	/// <summary>
	/// atEnd starts the portal-in sequence; moveToEnd makes the character play Walk with movement
	/// disabled; endOff becomes true 1.4 seconds into the portal sequence.
	/// </summary>
	private bool atEnd;
    private bool moveToEnd;
	/// <summary>
	/// Seconds since the portal-in sequence started.
	/// </summary>
	private float endtimer;
	private bool endOff;
	/// <summary>
	/// When set, Update still passes the computed velocity to the RVO controller but then locks it
	/// with a zero desired velocity, and rotation toward the path is skipped.
	/// </summary>
	private bool shutDownAI;
	/// <summary>
	/// Points the character looks at horizontally: endPortal during the portal sequence, endPos
	/// while moveToEnd is set.
	/// </summary>
	private Vector3 endPortal;
    private Vector3 endPos;

    public GameObject speedBuff;
	/// <summary>
	/// Animation found two levels under speedBuff's first child; whether its object is active is
	/// what Update checks to decide if the end clip still has to play.
	/// </summary>
	private Animation speedAnim;

    /// <summary>
    /// Each prefab below is instantiated once in Start into the matching priv_ field, kept hidden,
    /// and either moved to the character or parked at the origin as the freeze state changes.
    /// </summary>
    public GameObject iceBlockFx;
    protected GameObject priv_iceFX;

    public GameObject iceBreakFx;
    protected GameObject priv_iceBreak;

    public GameObject iceBlockLoop;
    protected GameObject priv_iceLoop;
    /** Velocity below which the character is considered idle (not moving) */
    public float sleepVelocity = 0.2f;

    /// <summary>
    /// frozen stops all movement and animation; breakOut asks Update to end the freeze on its next
    /// frame; switchTimer swaps the initial ice effect for the looping one after 1 second;
    /// meltTimer forces a break-out after 30 seconds frozen.
    /// </summary>
    protected bool frozen = false;
    protected bool breakOut = false;
    protected float switchTimer = 0f;
    protected float meltTimer = 0f;

    /// <summary>
    /// Result of the latest nearest-node query made while placing formation slots.
    /// </summary>
    private NNInfo node;
    /// <summary>
    /// Position where the last end-of-path effect was spawned; starts at the origin.
    /// </summary>
    protected Vector3 lastTarget;
    public float animationSpeed = 1;
    /// <summary>
    /// Negative so the separation coefficient pushes members apart rather than together; see
    /// Seperation.
    /// </summary>
    private float decayCoefficient = -1; //For Seperation force
    /// <summary>
    /// Radius inside which separation acts, and the base spacing of formation slots;
    /// seperationAdjuster is added to it to give the 3.75 unit slot offset.
    /// </summary>
    private float groupRadius = 2.5f; //Group radius.
    private float seperationAdjuster = 1.25f;
    /// <summary>
    /// Last facing direction requested; GroupAlign turns the party toward it, using this
    /// character's forward while it is still zero.
    /// </summary>
    private Vector3 lastOrientation = Vector3.zero;
    private bool useGroupAlign = true;
    /// <summary>
    /// Velocity the RVO controller actually produced on the last frame, used to choose between
    /// standing and moving clips.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Name of the clip most recently started by the state logic, used to stop it before another
    /// starts and to keep BlownDeath from being replaced by Death.
    /// </summary>
    public string lastAnim = string.Empty;
    /// <summary>
    /// Clips loaded in Start in a fixed order that the AddClip calls rely on by index; OnDestroy
    /// unloads them.
    /// </summary>
    private List<AnimationClip> _Animations = new List<AnimationClip>();

    /// <summary>
    /// Sets up party, effects, clips and target. The base speed is captured before base.Start runs.
    /// </summary>
    protected override void Start() {
        originalSpeed = speed;
        base.Start();
        // Entry 0 is the player-tagged object; companions are appended only when found, so indices
        // shift if one is missing, e.g. with Companion 1 absent, Companion 2 becomes entry 1.
        party = new List<GameObject> ();
        party.Add (GameObject.FindGameObjectWithTag ("Player"));

        GameObject temp = GameObject.Find ("Ninja Companion 1");
        if (temp != null) {
            party.Add(temp);    
        }
        temp = GameObject.Find ("Ninja Companion 2");
        if (temp != null) {
            party.Add(temp);    
        }

        temp = GameObject.Find ("Ninja Companion 3");
        if (temp != null) {
            party.Add(temp);    
        }

		// Kept hidden until a boost starts.
		speedAnim = speedBuff.transform.GetChild(0).GetChild(0).GetComponent<Animation>();
		speedAnim.gameObject.SetActive(false);

        // Private copies so each character owns its own effect instances.
        priv_iceFX = Instantiate(iceBlockFx) as GameObject;
        priv_iceFX.name = "FrozenFX";
        priv_iceFX.SetActive(false);

        priv_iceBreak = Instantiate(iceBreakFx) as GameObject;
        priv_iceBreak.name = "FrozenFX";
        priv_iceBreak.SetActive(false);

        priv_iceLoop = Instantiate(iceBlockLoop) as GameObject;
        priv_iceLoop.name = "FrozenLoopFX";
        priv_iceLoop.SetActive(false);

        // Pins the character to ground height y = 0.
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
        // The folder is the first space-separated word of the Animation's parent name, e.g. a
        // parent named "Ninja Companion 1" loads from Animations/Ninja; the AstralAttack clip
        // always comes from the Ninja folder.
        string animPath = "Animations/" + anim.transform.parent.name.Split(' ')[0];
        _Animations.Add(Resources.Load(animPath + "/Idle") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/Walk") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/Point") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/Attack") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/Death") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/BlownBack") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/BlownDeath") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/WalkAttack") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/AttackStill") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/PortalIn") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/PortalOut") as AnimationClip);
        _Animations.Add(Resources.Load(animPath + "/BlownRise") as AnimationClip);
        _Animations.Add(Resources.Load("Animations/Ninja/AstralAttack") as AnimationClip);

        // Names registered here are the strings used by every Play, Blend and IsPlaying call in
        // this class; index i of _Animations must match the order of the Load calls above.
        anim.AddClip(_Animations[0], "Idle");
        anim.AddClip(_Animations[1], "Walk");
        anim.AddClip(_Animations[2], "Point");
        anim.AddClip(_Animations[3], "Attack");
        anim.AddClip(_Animations[4], "Death");
        anim.AddClip(_Animations[5], "BlownBack");
        anim.AddClip(_Animations[6], "BlownDeath");
        anim.AddClip(_Animations[7], "WalkAttack");
        anim.AddClip(_Animations[8], "AttackStill");
        anim.AddClip(_Animations[9], "PortalIn");
        anim.AddClip(_Animations[10], "PortalOut");
        anim.AddClip(_Animations[11], "BlownRise");
        anim.AddClip(_Animations[12], "AstralAttack");
        anim.Play("Walk");//play this first for smooth blending
        lastAnim = "Walk";
        // Random start offset so several characters do not idle in lockstep.
        anim["Idle"].time = UnityEngine.Random.Range(0,anim["Idle"].length);

        // Instantiate the transform copy of this AI object
        transform_copy = UnityEngine.Object.Instantiate(transform_copy, Vector3.zero, Quaternion.identity) as Transform;

        // Every character starts from the shared "Player Target" object: the player moves it onto
        // itself, while every other character clones it one unit in front of itself so it has a
        // target of its own.
        target = GameObject.Find ("Player Target").transform as Transform;
        if (gameObject.tag != "Player") {
            target = UnityEngine.Object.Instantiate(target, transform.position + transform.forward, Quaternion.identity) as Transform;
        } else {
            target.position = transform.position;
        }
        // Blends Walk's weight to zero over no time, leaving the clip running but invisible until
        // a later Play or Blend raises it.
        anim.Blend("Walk", 0, 0);
    }
			
	/// <summary>
	/// Attack is started only when neither attack clip is already running, so setting the flag
	/// again does not restart it; the per-frame choice between Attack and WalkAttack happens in
	/// Update.
	/// </summary>
	public void SetFiringStatus(bool state){
		isFiring = state;
        if (isFiring && !anim.IsPlaying("Attack")  && !anim.IsPlaying("WalkAttack")) {
            anim.Play ("Attack");
        }
	}
		
	public void SetAttackingStatus(bool state){
        isAttacking = state;
	}

    public void SetBlownUp(bool state)
    {
        isBlownUp = state;
    }

    public bool GetBlownStatus()
    {
        return isBlownUp;
    }

    public void SetHasDied(bool state)
    {
        hasDied = state;
    }

    public bool GetHasDied()
    {
        return hasDied;
    }

    public bool GetDeathStatus()
    {
        return hasDied;
    }

    public void SetIdle(bool state)
    {
        isIdle = state;
    }

    /// <summary>
    /// Only resets the break-out effect; the frozen-state ice effects are shown and hidden by
    /// Update.
    /// </summary>
    public void SetFrozen(bool state) {
        frozen = state;
        priv_iceBreak.SetActive(false);
        priv_iceBreak.transform.position = Vector3.zero;
    }

    public bool GetFrozen() {
        return frozen;
    }

    public void SetBreakOut( bool state ) {
        breakOut = state;
    }

    public bool GetAstralAttack()
    {
        return isAstralAttack;
    }

    public void SetPause(bool state) {
        isPaused = state;
    }

    /// <summary>
    /// Entering clears the blown-up flag, queues Idle after the attack clip and locks the RVO
    /// controller so Update's zero moves keep the character in place. Leaving clears playOnce so
    /// death or blown clips can start again, and unlocks movement.
    /// </summary>
    public void SetAstralAttack(bool state)
    {
        if (state)
        {
            isAstralAttack = true;
            isBlownUp = false;
            anim.Stop();
            anim.Play("AstralAttack");
            anim.PlayQueued("Idle");
            rvoController.locked = true;
        }
        else
        {
            isAstralAttack = false;
            playOnce = false;
            anim.Stop();
            anim.Play("Idle");
            rvoController.locked = false;
        }
    }
	
	/// <summary>
	/// The start clip plays with the loop queued after it; expiry after 20 seconds of travel and
	/// the end clip are handled in Update. Turning the boost off here hides the effect at once,
	/// without the end clip.
	/// </summary>
	public void SetSpeedBoost(bool state){
		speedBoost = state;
		if (speedBoost && speedBuff != null) {
			speedBuff.SetActive(true);
			speedAnim.gameObject.SetActive(true);
			speedAnim.Play("ANM_BUFSpeedup_Start_L01_02");
			speedAnim.PlayQueued("ANM_BUFSpeedup_Loop_L01_03");
		}
		else if(!speedBoost && speedBuff != null){
			speedAnim.gameObject.SetActive(false);
		}
    }

    public void SetAtEnd(bool state)
	{
		atEnd = state;
	}

    public void SetMoveToEnd(bool state)
    {
        moveToEnd = state;
    }

    /// <summary>
    /// Returns endOff, which becomes true 1.4 seconds into the portal sequence, not the atEnd flag
    /// set by SetAtEnd; GetEnd returns that flag.
    /// </summary>
    public bool GetAtEnd()
	{
		return endOff;
	}

    /// <summary>
    /// Returns the moveToEnd flag.
    /// </summary>
    public bool GetAtPos()
    {
        return moveToEnd;
    }

    public bool GetEnd()
	{
		return atEnd;
	}

	public void ShutDown(bool state)
	{
		shutDownAI = state;
    }

	public bool GetSystemStatus()
	{
		return shutDownAI;
	}

	public void SetEndDirection(Vector3 dir)
	{
		endPortal = dir;
	}

    public void SetEndPos(Vector3 pos)
    {
        endPos = pos;
    }
		
	/// <summary>
	/// Spawns the effect only when the character is more than 4 units from where the last one was
	/// spawned, e.g. stopping 3 units from the previous effect spawns none.
	/// </summary>
	public override void OnTargetReached ()
	{
		base.OnTargetReached ();
		if (endOfPathEffect != null && Vector3.Distance (tr.position, lastTarget) > 4) {
			Instantiate (endOfPathEffect,tr.position,tr.rotation);
			lastTarget = tr.position;
		}
	}

	public void InUse (bool state) {
		inVehicle = state;
	}
	
	public bool IsInUse () {
		return inVehicle;
	}

	/// <summary>
	/// Returns the transform position itself, which Update passes to CalculateVelocity as the start
	/// point.
	/// </summary>
	public Vector3 GetFeetPosition(){
		return tr.position;
	}

	public bool GetMovementStatus(){
		return stillMoving;
	}

	public void setGroupAlign(bool state){
		useGroupAlign = state;
	}

	public Vector3 getVelocity(){
		return velocity;
	}

    /// <summary>
    /// Destroys the Animation component and unloads each clip asset loaded in Start, then empties
    /// both lists.
    /// </summary>
    public void OnDestroy() {
        GameObject.Destroy(this.anim);
        for ( int i = 0; i < this._Animations.Count; i++ ) {
            Resources.UnloadAsset(_Animations[i]);
            this._Animations[i] = null;
        }
        this._Animations.Clear();
        this._Animations.TrimExcess();
        if (this.party != null) {
            this.party.Clear();
            this.party.TrimExcess();
        }
    }

    /// <summary>
    /// Iterates over a copy because calling RemovePlayer on this same character would shrink the
    /// list being looped over. Each non-null member, this one included if listed, drops obj from
    /// its own party list; every member is expected to carry an AstarAI.
    /// </summary>
    public void RemovePlayerFromAllParty(GameObject obj) {
        List<GameObject> members = new List<GameObject>(party);
        for (int i = 0; i < members.Count; i++) {
            if (members[i] != null) {
                members[i].GetComponent<AstarAI>().RemovePlayer (obj);
            }
        }
    }

    public void RemovePlayer(GameObject obj) {
        party.Remove (obj);
    }

    /// <summary>
    /// Waits 1.9 seconds so the end clip started by Update can play before the effect object is
    /// hidden.
    /// </summary>
    private IEnumerator finishSpeedBuff(){
        yield return new WaitForSeconds (1.9f);
        speedAnim.gameObject.SetActive(false);
    }	

    /// <summary>
    /// Retargets onto the current position and requests a fresh path search, so the character stops
    /// where it is and is marked idle.
    /// </summary>
    public void CancelPath() {
        target.position = this.transform.position;
        TrySearchPath();
        this.SetIdle(true);
    }

    /// <summary>
    /// Only moves the target; unlike CancelPath it does not request a path search itself.
    /// </summary>
    public void ResearchPath(Vector3 position) {
        target.position = position;
    }

    /// <summary>
    /// Declared with new, so this method replaces the base per-frame update for this component; all
    /// steering happens here through CalculateVelocity and the RVO controller.
    /// </summary>
    protected new void Update () {
        // Nothing runs before the first formation order or while paused, not even the freeze
        // timers.
        if (!bStarted || isPaused)
        {
            return;
        }
        //Frozen Check
        if (frozen) {
            // A frozen character holds still, and the rest of Update is skipped.
            stillMoving = false;
            rvoController.Move(Vector3.zero);
            velocity = rvoController.velocity;
            // Breaking out hides the ice shell and loop, plays the shatter effect at the
            // character, resumes the stopped animation and clears both flags.
            if ( breakOut ) {
                //Break out of the ice
                priv_iceFX.SetActive(false);
                priv_iceFX.transform.position = Vector3.zero;
                priv_iceLoop.SetActive(false);
                priv_iceLoop.transform.position = Vector3.zero;
                priv_iceBreak.transform.position = this.transform.position;
                priv_iceBreak.SetActive(true);
                switchTimer = 0f;
                anim.Play();
                frozen = false;
                breakOut = false;
            }
            else {
                switchTimer += Time.deltaTime;
                //Add or remove the breakout FX
                if ( switchTimer < 1f ) {
                    // For the first second the initial ice effect follows the character; after
                    // that it is parked and the loop effect takes its place.
                    priv_iceFX.transform.position = this.transform.position;
                    priv_iceFX.SetActive(true);
                }
                else {
                    priv_iceFX.SetActive(false);
                    priv_iceFX.transform.position = Vector3.zero;
                    priv_iceLoop.transform.position = this.transform.position;
                    priv_iceLoop.SetActive(true);
                }
                // Stopped every frame so no clip plays under the ice.
                anim.Stop();
                //MeltTimeCheck
                meltTimer += Time.deltaTime;
                // After 30 seconds frozen the character breaks out by itself on the following
                // frame.
                if (meltTimer >= 30f) {
                    breakOut = true;
                    meltTimer = 0f;
                }
            }
            return;
        }
        else {
            // On every unfrozen frame the effects are hidden and parked at the origin, so a freeze
            // that ends through SetFrozen(false) also clears them.
            priv_iceFX.SetActive(false);
            priv_iceFX.transform.position = Vector3.zero;
            priv_iceLoop.SetActive(false);
            priv_iceLoop.transform.position = Vector3.zero;
        }

        // During an astral attack the character only holds still; the clip was started by
        // SetAstralAttack.
        if(isAstralAttack){
            rvoController.Move(Vector3.zero);
            velocity = rvoController.velocity;
            return;
        }
        // Clearing isIdling here makes the next idle spell randomise the Idle clip time again.
        if(!isIdle){
            isIdling = false;
        }
        // The states below are checked in priority order, so only the first true one picks the
        // clip this frame: blown up, died, moving to the end, at the end, firing, attacking, idle.
        if (isBlownUp)
        {
            // A living character gets BlownRise queued after BlownDeath, and lastAnim records the
            // clip that ends the sequence.
            if (!playOnce){
                if (hasDied){
					anim.Stop(lastAnim);
                    anim.Play("BlownDeath");
					lastAnim = "BlownDeath";
                    playOnce = true;
                }

                else{
					anim.Stop(lastAnim);
                    anim.Play("BlownDeath");
                    anim.PlayQueued("BlownRise");
					lastAnim = "BlownRise";
                    playOnce = true;
                }
            }
        }
        else if (hasDied){
			// Death starts once, unless the character already died from being blown up, whose
			// BlownDeath clip is left in place.
			if (!playOnce || lastAnim != "Death"){
				if(lastAnim != "BlownDeath"){
                    anim.Play("Death");
					lastAnim = "Death";
					playOnce = true;
				}
            }
        }

        else if (moveToEnd) {
			// Movement is disabled, so the character plays Walk without travelling.
			anim.Stop(lastAnim);
			anim.Play("Walk");
            canMove = false;
        }

        else if (atEnd){
			// PortalIn is requested each frame while the character turns toward endPortal; after
			// 1.4 seconds all child objects are hidden, endOff is raised for GetAtEnd and movement
			// stops.
			anim.Stop(lastAnim);
            anim.Play("PortalIn");
            RotateTowardsEnemy(target.position);
            endtimer += Time.deltaTime;
            if (endtimer >= (1.4f)){
                if (transform.childCount > 0)
				{
					foreach (Transform child in transform){
						child.gameObject.SetActive(false);
					}
				}
				endOff = true;
                canMove = false;
            }
			
        }
				
		else if (isFiring && !isBlownUp)
		{
            // Firing clears idle and playOnce; a stationary character blends Attack in, while a
            // moving one plays WalkAttack.
            isIdle = false;
            playOnce = false;
            if (velocity == Vector3.zero){
				anim.Blend("Attack");
				lastAnim = "Attack";
            }
            else{
                anim.Play("WalkAttack");
				lastAnim = "WalkAttack";
            }
            attackToIdleTimer = 0;
		}

		else if (isAttacking && !isBlownUp)
        {
            // Point is played instead of AttackStill while the character is moving.
            if (!playOnce){
                isIdle = false;
                if ((velocity == Vector3.zero) && !doOnce){
                    anim.Blend("AttackStill");
					lastAnim = "AttackStill";
                }
                else{
                    anim.Play("Point");
                }

            }
            // Standing still through 2.5 seconds of attack returns the character to Idle; the
            // timer is reset by movement, firing or idling.
            if (!stillMoving){
                attackToIdleTimer += Time.deltaTime;
                if (attackToIdleTimer >= 2.5f) {
                    anim.Blend("Idle");
					lastAnim = "Idle";
                    attackToIdleTimer = 0;
                }
            }
        }
		else if (isIdle){
			// On the first frame of an idle spell (isIdling false) the clip time is randomised;
			// later idle frames only keep Idle playing.
			anim.Play("Idle");
			lastAnim = "Idle";
			playOnce = false;
			attackToIdleTimer=0;
			if(!isIdling){
				isIdling = true;
				anim["Idle"].time = UnityEngine.Random.Range(0, anim["Idle"].length);
			}
		}
        //Logic for movement
        if (canMove && !hasDied && !isBlownUp)
        {
            // Characters within 2 units of the target, or in a vehicle, stop; farther ones steer
            // toward it.
            if (Vector3.Distance(tr.position, target.position) > 2 && !inVehicle)
            {
                stillMoving = true;
                playOnce = false;
                attackToIdleTimer = 0;
                // The boost adds 5.5 to the saved base speed, e.g. 6 becomes 11.5. After 20
                // seconds of such travel it reverts, and the effect plays its end clip before
                // finishSpeedBuff hides it.
                if (speedBoost){
                    speedBoostTimer += Time.deltaTime;
                    if (speed < (originalSpeed + 5.5f)){
                        speed = originalSpeed + 5.5f;
                    }

                    if (speedBoostTimer >= 20)
                    {
                        speedBoost = false;
                        speed = originalSpeed;
						speedBoostTimer = 0f;
						if(speedAnim.gameObject.activeSelf){
							speedAnim.Stop("ANM_BUFSpeedup_Loop_L01_03");
							speedAnim.Play("ANM_BUFSpeedup_End_L01_04");
							StartCoroutine(finishSpeedBuff());
						}
                    }
                }
                else{
                    // Without a boost the base speed is restored, and a still-visible boost effect
                    // is wound down the same way.
                    speed = originalSpeed; 
                    speedBoostTimer = 0f;
					if(speedAnim.gameObject.activeSelf){
						speedAnim.Stop("ANM_BUFSpeedup_Loop_L01_03");
						speedAnim.Play("ANM_BUFSpeedup_End_L01_04");
						StartCoroutine(finishSpeedBuff());
					}
                }
                //Calculate Velocity
                Vector3 vel = CalculateVelocity(GetFeetPosition());
                //Add Seperation Physics
                vel += Seperation();
                //Rotate towards the movement direction.
                if (targetDirection != Vector3.zero && !atEnd && !shutDownAI){
                    // Only aims transform_copy and savedForward; the character's own rotation is
                    // not changed here.
                    RotateTowards(targetDirection);
                }
				//Sleep
                if (vel.sqrMagnitude <= sleepVelocity * sleepVelocity){
                    //stopped
                    vel = Vector3.zero;
                }
                
				// A shut-down character still passes this frame's velocity to the controller, then
				// locks it and clears its desired velocity; the velocity field is not refreshed in
				// this case.
				if(shutDownAI)
				{
					rvoController.Move(vel);
					rvoController.locked = true;
					rvoController.desiredVelocity = Vector3.zero;

				}
else{
					// velocity is read back from the controller so the clip choice below reflects
					// the speed after avoidance.
					rvoController.Move(vel);
					velocity = rvoController.velocity;
}
            }
            else{
                stillMoving = false;
                rvoController.Move(Vector3.zero);
                velocity = rvoController.velocity;
            }
        }
        else {
            // Dead, blown-up or immobilised characters are held still.
            stillMoving = false;
            rvoController.Move(Vector3.zero);
            velocity = rvoController.velocity;
        }

        // Below, a speed at or under sleepVelocity (0.2, compared as squares against 0.04) with no
        // action state marks the character idle; any faster movement switches it to Walk.
        Vector3 moveType = transform_copy.InverseTransformDirection(velocity);
        //Update animation parameters
        if( velocity.sqrMagnitude <= sleepVelocity*sleepVelocity && !isFiring && !isAttacking && !hasDied && !isBlownUp) {
            //Slow down, stopped
            if(!isIdle){
                // fIdleTime is stamped only on the transition into idle, not on every idle frame.
                fIdleTime = Time.time;
            }
			isIdle = true;

        }
        else if (!isFiring && !isAttacking && !hasDied && !isBlownUp){
            //walk!
            isIdle = false;
            playOnce = false;
            anim.Play("Walk");
        }
    }

    /// <summary>
    /// Sums a push away from every party member within groupRadius and averages it over the party
    /// size, null entries included. The coefficient is decayCoefficient times distance squared, so
    /// it is negative and grows with distance: a member 1 unit away gives an offset of length 1,
    /// one 2 units away gives 2 × 4 = 8, and one at 2.5 or more gives nothing. The character's own
    /// entry, if listed, adds zero because its direction vector is zero.
    /// </summary>
    public Vector3 Seperation(){
        Vector3 seperation = Vector3.zero;
        for (int i = 0; i < party.Count; i++) {
            if (party[i] != null) {
                float coef = 0f;
                Vector3 direction = party[i].transform.position - tr.position;
                float distance = Vector3.Distance(party[i].transform.position,tr.position);
                if ( distance < groupRadius)
                    coef = Mathf.Min( decayCoefficient * Mathf.Pow(distance,2f), rvoController.maxSpeed);
                seperation += direction * coef;
            }
        }
        // The party holds at least the entry added in Start, so the count is not zero once Start
        // has run.
        seperation /= party.Count;
        return seperation;
    }

    /// <summary>
    /// Returns true when every member is null or reports it is not moving, meaning the whole party
    /// has stopped; an empty party also returns true.
    /// </summary>
    public bool DetermineMovementStatus() {
        int movingInt = 0;
        for (int i = 0; i < party.Count; i++) {
            if(party[i] == null || !party[i].GetComponent<AstarAI>().GetMovementStatus()) {
                movingInt++;
            }
        }
        if ( movingInt == party.Count ){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Zeroes each member's RVO desired velocity so old steering does not carry over to a new
    /// target; every entry must be a live object with an RVOController.
    /// </summary>
    public void newTargetSelected() {
        for (int i = 0; i < party.Count; i++) {
            party[i].GetComponent<RVOController>().desiredVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Snaps the leader (entry 0) to face lastOrientation, then turns each other member
    /// turningSpeed × fixedDeltaTime of the way toward the leader's rotation per call; e.g.
    /// turningSpeed 5 with fixedDeltaTime 0.02 covers 10 percent. The fallback to this character's
    /// forward keeps LookRotation from receiving a zero vector on first use.
    /// </summary>
    public void GroupAlign() {
        if(lastOrientation == Vector3.zero) {
            lastOrientation = this.transform.forward;
        }
        party[0].transform.rotation = Quaternion.LookRotation(lastOrientation);
        Quaternion rot = party[0].transform.rotation;
        for ( int i = 1; i < party.Count; i++ ) {
            party[i].transform.rotation = Quaternion.Slerp(party[i].transform.rotation,rot,turningSpeed*Time.fixedDeltaTime);
        }

    }

    /// <summary>
    /// Records the direction for GroupAlign and aims only transform_copy; savedForward is taken
    /// from that copy.
    /// </summary>
    protected void RotateTowards (Vector3 dir) {
        lastOrientation = dir;

        Quaternion rot = tr.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);
        transform_copy.rotation = toTarget;
        savedForward = transform_copy.forward;
    }

    /// <summary>
    /// dir is treated as a facing direction, not a position. The end states override it: atEnd
    /// faces endPortal and moveToEnd faces endPos, with the look point set to the character's own
    /// height so it never tilts.
    /// </summary>
    public void RotateTowardsEnemy(Vector3 dir){
        if (atEnd){
            tr.LookAt(new Vector3(endPortal.x, tr.position.y, endPortal.z));
            return;
        }
        else if (moveToEnd) {
            tr.LookAt(new Vector3(endPos.x, tr.position.y, endPos.z));
            return;
        }
        // A zero dir means no enemy: the character turns back toward its path direction (or keeps
        // its forward if there is none), and group alignment is re-enabled.
        if (dir == Vector3.zero || atEnd) {
            lastOrientation = targetDirection;
            useGroupAlign = true;
            Quaternion rot = tr.rotation;
            if (targetDirection == Vector3.zero){
                targetDirection = this.transform.forward;
            }


            Quaternion toTarget = Quaternion.LookRotation(targetDirection);
            // Each call turns turningSpeed × fixedDeltaTime of the remaining angle; pitch and roll
            // are then zeroed so the character stays upright.
            rot = Quaternion.Slerp (rot, toTarget,turningSpeed*Time.fixedDeltaTime);
            Vector3 euler = rot.eulerAngles;
            euler.z = 0;
            euler.x = 0;
            rot = Quaternion.Euler(euler);
            tr.rotation = rot;
        }
        else {
            // Makes the same partial, upright turn toward the enemy direction, with group
            // alignment switched off while an enemy is faced.
            useGroupAlign = false;
            lastOrientation = dir;
            Quaternion rot = tr.rotation;
            Quaternion toTarget = Quaternion.LookRotation(dir);
            rot = Quaternion.Slerp (rot, toTarget,turningSpeed*Time.fixedDeltaTime);
            Vector3 euler = rot.eulerAngles;
            euler.z = 0;
            euler.x = 0;
            rot = Quaternion.Euler(euler);
            tr.rotation = rot;
        }
    }

    /// <summary>
    /// Places up to three followers beside the leader's target using the leader's right vector and
    /// 3.75 = groupRadius + seperationAdjuster. Entry 1 goes 3.75 to the right and entry 2 goes
    /// 4.75 to the left. Entry 3 goes to entry 2's target plus 3.75 to the right, which lands 1
    /// unit left of the leader's target, so it relies on entry 2 having been set earlier in the
    /// same loop. Entries beyond 3 are left alone.
    /// </summary>
    public void AttackTargetFormation() {
        AstarAI tempAI = null;
        if ( party[0] != null ) {
            tempAI = party[0].GetComponent<AstarAI>();
        }

        for ( int i = 0; i < party.Count; i++) {
            if ( party[i] != null ) {
                AstarAI tempComponent = (AstarAI)(party[i].GetComponent<AstarAI>());
                switch ( i ) {
                    case 0: break;
                    case 1:
                        tempComponent.target.position = 
                                tempAI.target.position +
                                tempAI.transform.right * (groupRadius + seperationAdjuster);
                        break;
                    case 2:
                        tempComponent.target.position = 
                                tempAI.target.position +
                                -tempAI.transform.right * (groupRadius + seperationAdjuster + 1);
                        break;
                    case 3:
                        tempComponent.target.position = 
                                ((AstarAI)party[2].GetComponent<AstarAI>()).target.position +
                                tempAI.transform.right * (groupRadius + seperationAdjuster);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine behind DetermineTargetFormation. The first member that is alive, not frozen and
    /// not blown up goes exactly to targetPos; each later eligible member waits 0.3 seconds, is
    /// started and takes the next free slot of eight around targetPos. Slots are tried in order 0
    /// to 7, and currentPosition is shared across members, so a slot that fails is not retried. A
    /// member left without a slot keeps its current target, which with isContinue is targetPos.
    /// </summary>
    private IEnumerator GetTargetFormation(Vector3 targetPos,bool isContinue) {
        // Raising bStarted on the commanding character lets its Update run from now on.
        bStarted = true;
        bool first = true;
        int currentPosition = 0;
        // -1 marks a free slot; a used slot stores its own index.
        int[] usedPositions = {-1,-1,-1,-1,-1,-1,-1,-1};
        Ray tempRay = new Ray();
        for( int i = 0; i < party.Count; i++ ) {
            if ( party[i] != null ) {
                AstarAI tempComponent = (AstarAI)(party[i].GetComponent<AstarAI>() as AstarAI);
                if  (!tempComponent.hasDied &&
                        !tempComponent.frozen &&
                        !tempComponent.isBlownUp) {

                    if ( first ) {
                        tempComponent.target.position = targetPos;
                        tempComponent.useGroupAlign = true;
                        // Each eligible member is told through SendMessage to leave its attack
                        // pose; with default options SendMessage expects a setAttackPose receiver
                        // on the object.
                        party[i].SendMessage("setAttackPose",false as System.Object);
                        first = false;
                        if(isContinue){
                            party[i].GetComponent<AstarAI>().ResearchPath(targetPos);
                        }
                    }
                    else {
                        // The delay staggers followers, so with four eligible members the last one
                        // is placed 0.9 seconds after the call.
                        yield return new WaitForSeconds(0.3f);
                        if(isContinue){
                            party[i].GetComponent<AstarAI>().ResearchPath(targetPos);
                        }
                        tempComponent.bStarted = true;
                        party[i].SendMessage("setAttackPose",false as System.Object);
                        tempComponent.useGroupAlign = true;
                        bool moveOn = false;
                        // Loops until this member takes a slot or the slots run out;
                        // currentPosition advances after every attempt, whether it succeeds or
                        // not.
                        while(!moveOn) {
                            //Bounds Checking
                            if ( currentPosition > usedPositions.Length) {
                                currentPosition = usedPositions.Length - 1;
                            }

                            if ( currentPosition < usedPositions.Length // Bounds Checking
                                && currentPosition != usedPositions[currentPosition] /*Used position?*/ ) {

                                // Slot offsets use 3.75 (2.5 + 1.25) along world axes: 0 is −x, 1
                                // is −x −z, 2 is −z, 3 is +x −z, 4 is +x, 5 is −x +z, 6 is +z and
                                // 7 is +x +z, forming a ring around targetPos. Each candidate is
                                // tested by a sphere cast straight down from 500 units above it.
                                Vector3 newPosition;
                                RaycastHit hit;
                                switch (currentPosition) {
                                    case 0:
                                        newPosition = targetPos + new Vector3(-groupRadius + -seperationAdjuster,0f,0f);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        // A hit on layer 8 accepts the candidate if its nearest
                                        // graph node is walkable, using that node's clamped
                                        // position. A hit on any other layer retries at the closer
                                        // 2.5 offset, e.g. slot 0 becomes targetPos + (−2.5, 0,
                                        // 0). No hit at all, or an unwalkable node, leaves the
                                        // slot unused and moves on.
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(-groupRadius,0f,0f), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                        }
                                        break;
                                    case 1:
                                        newPosition = targetPos + new Vector3(-groupRadius + -seperationAdjuster,0f , -groupRadius + -seperationAdjuster);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(-groupRadius,0f,-groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }													
                                        }
                                        break;
                                    case 2:
                                        newPosition = targetPos + new Vector3(0f, 0f, -groupRadius + -seperationAdjuster);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(0f,0f,-groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }														
                                        }
                                        break;
                                    case 3:
                                        newPosition = targetPos + new Vector3(groupRadius + seperationAdjuster,0f, -groupRadius + -seperationAdjuster);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){// 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(groupRadius,0f,-groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }	
                                        }
                                        break;
                                    case 4:
                                        newPosition = targetPos + new Vector3(groupRadius + seperationAdjuster, 0f, 0f);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(groupRadius,0f,0f), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }

                                        }
                                        break;
                                    case 5:
                                        newPosition = targetPos + new Vector3(-groupRadius + -seperationAdjuster, 0f , groupRadius + seperationAdjuster);
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(-groupRadius,0f,groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }												
                                        }
                                        break;
                                    case 6:
                                        newPosition = targetPos + new Vector3(0f,0f, groupRadius + seperationAdjuster);
                                        // Ray normalises its direction, so this cast points
                                        // straight down like the other slots.
                                        tempRay.direction = new Vector3(0,-groupRadius,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        if(Physics.SphereCast(tempRay, 3f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(0f,0f,groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }													
                                        }
                                        break;
                                    case 7:
                                        newPosition = targetPos + new Vector3(groupRadius + seperationAdjuster, 0f , groupRadius + seperationAdjuster); 
                                        tempRay.direction = new Vector3(0,-1,0);
                                        tempRay.origin = new Vector3(newPosition.x,newPosition.y+500f,newPosition.z); 
                                        // Slot 7 casts a narrower sphere, radius 1.5 instead of 3.
                                        if(Physics.SphereCast(tempRay, 1.5f, out hit , 1000f)){
                                            if(hit.collider.gameObject.layer == 8 && hit.collider.gameObject.layer != 9){ // 8 = MainMap, 9 = Uninteractable
                                                node = AstarPath.active.GetNearest(newPosition, NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }
                                            else{
                                                node = AstarPath.active.GetNearest(targetPos + new Vector3(groupRadius,0f,groupRadius), NNConstraint.Default);
                                                if (node.node.Walkable){
                                                    tempComponent.target.position = node.clampedPosition;
                                                    usedPositions[currentPosition] = currentPosition;
                                                    moveOn = true;
                                                }
                                            }													
                                        }
                                        break;
                                }
                                currentPosition++;

                            }
                            else { moveOn = true; }
                        }

                    }
                }
            }
        }
        node.RemoveReferences();
    }

    /// <summary>
    /// A character in a vehicle only moves the leader's target and skips the formation; otherwise
    /// the coroutine runs with isContinue false, so members' targets are not first reset to
    /// targetPos.
    /// </summary>
    public void DetermineTargetFormation(Vector3 targetPos) {
        if ( !inVehicle ) {
            StartCoroutine(GetTargetFormation(targetPos,false));
        }
        else {
            party[0].GetComponent<AstarAI>().target.position = targetPos;
        }
    }

    /// <summary>
    /// Works like the overload above, but with isContinue true each member's target is first moved
    /// to targetPos through ResearchPath before any slot overrides it.
    /// </summary>
    public void DetermineTargetFormation(Vector3 targetPos, bool isContinue) {
        if ( !inVehicle ) {
            StartCoroutine(GetTargetFormation(targetPos,isContinue));
        }
        else {
            party[0].GetComponent<AstarAI>().target.position = targetPos;
        }
    }

}
