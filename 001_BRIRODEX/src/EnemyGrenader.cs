/*
 * Drives a grenade-carrying enemy: Start wires up its effects, health bar, path component,
 * distance thresholds and patrol route, and Update runs one behaviour step per frame. Each frame,
 * Update works through a fixed order of overrides: pause, black hole, run-over, timed status
 * effects, blown-up, death, love, debuff and stun. Most of these end the frame early, so only the
 * first one that applies has any effect. If none applies, the enemy patrols, steps away from its
 * own live grenade, picks the closest player, and moves from aggro to attack. It throws on a
 * randomised cooldown, which the level 1-1 tutorial can hold back or use to advance its steps. The
 * grenade object is created once in Start and reused for every throw or drop.
 */
using UnityEngine;

public class EnemyGrenader : Enemy
{
    #region Public Variables
    /// <summary>
    /// Instantiated once in Start to make the single reusable grenade, which is parented under
    /// m_GrenadeAttach.
    /// </summary>
    public GameObject m_GrenadePrefab;
    /// <summary>
    /// Overwritten by SetupGrenade with the scene object named TutorialManager, so any value set in
    /// the inspector is replaced one frame after Start.
    /// </summary>
    public GameObject m_Tutorial;
    #endregion

    #region Private Variables

    /// <summary>
    /// Gates the throw branch in Update. Outside level 1-1 it keeps its initial true. In level 1-1
    /// it is recomputed each attack frame from the current tutorial step.
    /// </summary>
    private bool isThrowing = true;
    /// <summary>
    /// The one grenade instance owned by this enemy. Both ThrowGrenade and DropGrenade activate
    /// this same object, and Update reads its state to decide when to move away from it.
    /// </summary>
    private Grenade m_Grenade;
    /// <summary>
    /// While true, Update returns right after the grenade-active check, which skips targeting and
    /// attacking. The other branches of that check reset it to false.
    /// </summary>
    private bool isAvoiding;
    /// <summary>
    /// Latches once the level 1-1 ThrowGrenade tutorial step has been triggered, so AggroArea and
    /// WaitTutorial start at most once per enemy.
    /// </summary>
    private bool bTutorial;
    #endregion
    /// <summary>
    /// Anchor transform the grenade is parented to in Start. It is also passed to every activation
    /// call.
    /// </summary>
    public GameObject m_GrenadeAttach;
    /// <summary>
    /// Order matters here. The grenade must exist before SetupGrenade resumes, and _epath must be
    /// fetched before the StoppingDistance switch writes to it. Scene lookups need objects named
    /// Combat Manager and AR_Walk, a Shadow child, and an object tagged HUDCamera when a health bar
    /// is created.
    /// </summary>
    void Start()
    {
        base.Start();
        // Scans every descendant transform, so if several share the head joint name, the last one
        // found becomes m_FrontFacing. Update later uses its forward vector for the facing test.
        Transform[] joints = GetComponentsInChildren<Transform>();

        foreach (Transform joint in joints)
        {
            if (joint.name == "c_head_ct")
                m_FrontFacing = joint;
        }

        // Status-effect instances are created only for attackable enemies outside a tower. The
        // Update timers that move or deactivate these effects depend on them having been made
        // here.
        if (inTower == false && m_Attackable)
        {
            priv_SlowEffect = (GameObject)Instantiate(slowEffect);
            priv_SlowEffect.name = "TimeBombEffect";
            priv_SlowEffect.SetActive(false);

            priv_MinEffect = (GameObject)Instantiate(minimizerEffect);
            priv_MinEffect.name = "MinimizerEffect";
            priv_MinEffect.SetActive(false);

            priv_coilFX = (GameObject)Instantiate(coilFX);
            priv_coilFX.name = "CoilHitFX";
            priv_coilFX.SetActive(false);

            stunFX.SetActive(false);
        }

        // Builds a screen-space health bar from the HUD/EnemyHUD resource. It follows
        // m_HealthPivot as seen by the main camera, and it is parented under the HUD camera so it
        // draws in that UI layer.
        if (m_HealthBar == null && m_Attackable)
        {
            GameObject uiCamera = GameObject.FindGameObjectWithTag("HUDCamera");

            m_HealthBar = (GameObject)Instantiate(Resources.Load("HUD/EnemyHUD") as GameObject);
            m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
            m_HealthBar.GetComponent<UIFollowTarget>().target = m_HealthPivot.transform;
            m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
            m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = uiCamera.GetComponent<Camera>();
            m_HealthBar.transform.parent = uiCamera.transform;
            m_HealthBar.name = transform.name + " Health Bar";
        }

        m_Health = m_MaxHealth;

        m_Combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

        // The single grenade is parented to the attach point so it is carried with the hand until
        // it is activated.
        m_Grenade = ((GameObject)Instantiate(m_GrenadePrefab)).GetComponent<Grenade>();
        m_Grenade.transform.position = m_GrenadeAttach.transform.position;
        m_Grenade.transform.parent = m_GrenadeAttach.transform;

        // Because the fade timer is zeroed just before this check, the block below always hides
        // the health bar at startup. It reappears only once Update gets a positive fade time.
        m_fHealthFadeOut = 0;

        if (m_HealthBar != null)
        {
            if (m_fHealthFadeOut > 0)
            {
                if (m_HealthBar.gameObject.activeSelf == false)
                {
                    m_HealthBar.gameObject.SetActive(true);
                    m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;
                    m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
                }
                m_fHealthFadeOut -= Time.deltaTime;
            }
            else if (m_HealthBar != null)
            {
                m_HealthBar.gameObject.SetActive(false);
            }
        }


        // The first throw becomes possible 1 to 3 seconds after spawning. Later throws use the
        // longer 7 to 10 second cooldown.
        next_shoot = Time.time + Random.Range(1f, 3f);

        rvo = GetComponent<RVOController>();
        cam = Camera.main.gameObject.GetComponent<CameraFollow>();
        model = transform.FindChild("AR_Walk").gameObject;
        modelMesh = model.GetComponentInChildren<SkinnedMeshRenderer>();

        if (m_Attackable)
        {
            input.onTouchStart += OnTouchStart;
        }

        m_Combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
        _epath = this.gameObject.GetComponent<EnemyPathing>();

        // These thresholds are compared with squared distances in Update. For example, 850 allows
        // firing within about 29.2 units and High about 31.6. Distance.Unlimited has no case here,
        // so m_FireDistance keeps whatever value it already held.
        switch (FiringDistance)
        {
            case (Distance.Normal):
                {
                    m_FireDistance = 850;
                    break;
                }
            case (Distance.High):
                {
                    m_FireDistance = 1000;
                    break;
                }
        }

        // These are also squared thresholds: Normal aggro reaches about 31.6 units and High about
        // 43.0. Unlimited uses a value large enough that any reachable player is inside it.
        switch (AggroDistance)
        {
            case (Distance.Normal):
                {
                    m_AggroDistance = 1000;
                    break;
                }
            case (Distance.High):
                {
                    m_AggroDistance = 1850;
                    break;
                }
            case (Distance.Unlimited):
                {
                    m_AggroDistance = 1000000;
                    break;
                }
        }

        // Normal makes the enemy pause its path within about 23.5 units of the player (the square
        // root of 550). Other values leave m_StopDistance unchanged.
        switch (StoppingDistance)
        {
            case (Distance.Normal):
                {
                    m_StopDistance = 550;

                    break;
                }
            // With an Unlimited stopping distance, the enemy never paths: pathing and searching
            // are turned off and its RVO controller is locked in place.
            case (Distance.Unlimited):
                {
                    _epath.canMove = false;
                    _epath.canSearch = false;
                    GetComponent<RVOController>().height = transform.position.y + 7.38f;
                    GetComponent<RVOController>().locked = true;
                    break;
                }
        }

        // Runs as a coroutine so grenade registration happens after Start returns, not inside it.
        StartCoroutine(SetupGrenade());

        patrolPathList = new System.Collections.Generic.List<GameObject>();

        // Collects the patrol path's direct children in hierarchy order. Starting with
        // currentTarget set to its own transform puts the enemy at distance zero, so the first
        // patrol pause begins at once.
        if (patrolPath != null)
        {
            foreach (Transform point in patrolPath.transform)
            {
                patrolPathList.Add(point.gameObject);
            }

            currentTarget = transform;
            inPatrol = true;
        }

        // The shadow and modelRoot found here are what Update uses to keep the shadow and health
        // pivot under the animated model.
        shadow = transform.FindChild("Shadow").gameObject;
        shadowOrigPos = shadow.transform.position;

        // Stores the starting AggroDistance so a throw can restore it if something else changed
        // it. The restore happens only for enemies outside a tower.
        modelRoot = model.transform.FindChild("rig_gp").transform.FindChild("root_jt").gameObject;
        OrigAggroDist = AggroDistance;
    }

    /// <summary>
    /// The value is cast to int for the grenade, so 12.9 becomes 12. If this is called before Start
    /// has created the grenade, only the stored float is kept, and SetupGrenade passes it on later.
    /// </summary>
    public void SetGrenadeDamage(float _damage)
    {
        damage = _damage;
        if(m_Grenade != null)
            m_Grenade.damage = (int)damage;      
    }

    /// <summary>
    /// Resumes at the end of the current frame, then registers this enemy as the grenade's owner.
    /// It passes damage as it stands at that moment, so a SetGrenadeDamage call made earlier in the
    /// same frame is included.
    /// </summary>
    System.Collections.IEnumerator SetupGrenade()
    {
        yield return new WaitForEndOfFrame();
        m_Grenade.SetasEnemy(this.gameObject,damage);   
        m_Tutorial = GameObject.Find("TutorialManager");    
    }

    /// <summary>
    /// Mirrors the pause flag into the path component and toggles its movement. While paused,
    /// Update also reasserts canMove = false every frame and returns before any other logic.
    /// </summary>
    public void SetPause(bool _isPaused)
    {
        isPaused = _isPaused;
        _epath.SetPause(_isPaused);

        if (_isPaused)
        {
			_epath.canMove = false;
		}
        else
        {
			_epath.canMove = true;
		}
    }

    /// <summary>
    /// Activates the grenade with this enemy as the target, unlike ThrowGrenade, which targets the
    /// player.
    /// </summary>
    public void DropGrenade()
    {
            m_Grenade.EnemyActivate(this.gameObject,m_GrenadeAttach);    
    }

    /// <summary>
    /// Does nothing until Update has chosen a player. Otherwise it marks the path component as
    /// throwing and activates the grenade toward that player.
    /// </summary>
    public void ThrowGrenade()
    {
        if (_player != null)
        {
            _epath.SetThrow(true);
            m_Grenade.EnemyActivate(_player, m_GrenadeAttach);
        }
    }

    /// <summary>
    /// Sets bHit only for non-patrolling enemies. Update then treats bHit as a reason to aggro
    /// regardless of distance.
    /// </summary>
    void AggroClosest()
    {
        if (inPatrol == false)
        {
            bHit = true;
        }
    }

    /// <summary>
    /// The damage argument is not used. The saved position becomes the anchor for the height clamp
    /// that Update applies while the debuff is active.
    /// </summary>
    public void Gravitate(int damage)
    {
        _epath.SetDebuff(true);
        savedPosition = transform.position;
    }

    /// <summary>
    /// Overridden with an empty body, so charge-in has no effect on this enemy type.
    /// </summary>
    public override void ChargeIn()
    {
        
    }

    /// <summary>
    /// Also empty, so charge-out has no effect either.
    /// </summary>
    public override void ChargeOut()
    {
        
    }


    /// <summary>
    /// Same cooldown rules as the throw path in Update, but it drops the grenade on itself instead
    /// of throwing at a player.
    /// </summary>
    protected void DesperateShooting()
    {
        if (Time.time >= next_shoot && isPaused == false)
        {
            // A new cooldown of 7 to 10 seconds is stored in shootTime. When slowed, 4 more
            // seconds are added only to next_shoot, and the slow timer in Update later restores
            // the unslowed value from shootTime.
            next_shoot = Time.time + Random.Range(7f, 10f);
            shootTime = next_shoot;
                      
            if (slowed == true)
            { next_shoot = next_shoot + 4; }
            DropGrenade();
        }
        else if (can_shoot == true && isPaused == false)
        {
            // This branch runs whenever can_shoot is set, with no cooldown check, so it can drop
            // again on every call. The firing status follows whether the path is paused.
            if (_epath.GetPause() == true)
            {
                _epath.SetFiringStatus(true);
            }
            else
                _epath.SetFiringStatus(false);

            DropGrenade();
        }
    }

    /// <summary>
    /// Spawns rewards at the stored black-hole position, not at the feet, then removes the weapon's
    /// animated child and destroys the enemy.
    /// </summary>
    protected void DieAndAwardRewards()
    {
        Vector3 pos = blackHolePos;

        float rewardMultiplier = 1.0f;
        string levelName = Application.loadedLevelName;

        // Scene names are split on '-', so "Level 1-3" yields "Level 1" and earns the 1.5
        // multiplier. The cast to int truncates: a goldValue of 5 gives 7, not 7.5.
        if (levelName.Contains("Level"))
        {
            string[] levelParts = levelName.Split('-');

            if (levelParts[0] == "Level 1")
                rewardMultiplier = 1.5f;
        }

        m_Combat.SpawnAntiMatter(pos, darkMatterDropRate, (int)(darkMatterValue * rewardMultiplier), false);
        m_Combat.SpawnGold(pos, goldDropRate, (int)(goldValue * rewardMultiplier), false);
        if (weapon != null)
        {
            Animation anims = weapon.GetComponentInChildren<Animation>();

            if (anims != null)
                Destroy(anims.gameObject);

        }

        // Rewards are spawned before destruction starts, so the drops exist even though this
        // object is about to go away.
        StartCoroutine(DestroySelfImmediately());
    }

    /// <summary>
    /// After a 0.4 second delay, it advances the level 1-1 tutorial only if the current step is
    /// still ThrowGrenade, so a step already passed is not skipped again.
    /// </summary>
    System.Collections.IEnumerator WaitTutorial()
    {
        yield return new WaitForSeconds(0.4f);
        if (Application.loadedLevelName == "Level 1-1")
        {
            if (m_Tutorial != null)
            {
                TutorialManager tutorial = m_Tutorial.GetComponent<TutorialManager>();

                if (tutorial != null)
                {
                    if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.ThrowGrenade)
                        tutorial.NextPage();
                }
            }
        }
    }

    /// <summary>
    /// The checks below run in priority order, and each early return hides every later behaviour
    /// for that frame. Adding a new state means choosing where it sits relative to pause, death and
    /// stun.
    /// </summary>
    void Update()
    {
        if (isPaused == true)
        {
            _epath.canMove = false;
            _epath.SetPause(true);
            return;
        }

        // A black-hole capture stops everything, including death handling, and leaves the RVO
        // controller disabled. This script never turns it back on.
        if (blackHole == true)
        {
            GetComponent<RVOController>().enabled = false;
            return;
        }

        // Looked up lazily from the first child with a TagScript. The blown-up and death code
        // below moves this object.
        if (moveableModel == null)
            moveableModel = GetComponentInChildren<TagScript>().gameObject;

        // The current shadow and pivot heights are captured every frame. The repositioning below
        // therefore keeps each one's height and copies only the x and z of the animated root.
        if (shadow != null)
        {
            shadowOrigPos = shadow.transform.position;
            healthPivOrigPos = this.m_HealthPivot.transform.position;
        }
        if (modelRoot != null && shadow != null)
        {
            shadow.transform.position = new Vector3(modelRoot.transform.position.x, shadowOrigPos.y, modelRoot.transform.position.z);
            m_HealthPivot.transform.position = new Vector3(modelRoot.transform.position.x, healthPivOrigPos.y, modelRoot.transform.position.z);
        }

        // Retried each frame until the combat manager has a player. The aggro and attack code
        // calls stealth methods on playerRef without checking for null.
        if (playerRef == null)
        {
            if (m_Combat.getNextPlayer() != null)
                playerRef = m_Combat.getNextPlayer().GetComponent<Player>();
        }

        // m_fHealthFadeOut counts down in seconds. Aggro and attack code set it to 3 to show the
        // bar, and when it first reappears the slider is refreshed from current health. When it
        // reaches zero the bar is hidden again.
        if (m_HealthBar != null)
        {
            if (m_fHealthFadeOut > 0)
            {
                if (m_HealthBar.gameObject.activeSelf == false)
                {

                    m_HealthBar.gameObject.SetActive(true);
                    m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;
                    m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
                }
                m_fHealthFadeOut -= Time.deltaTime;
            }
            else if (m_HealthBar != null)
            {
                m_HealthBar.gameObject.SetActive(false);
            }
        }

        // While run over, the enemy does nothing else. After 2.5 seconds of accumulated time, the
        // RVO controller and the input collider are re-enabled.
        if (_epath.GetRunOver() == true && _epath.GetDeathStatus() == false)
        {
            runOverTimer += Time.deltaTime;

            if (runOverTimer >= 2.5f)
            {
                _epath.SetRunOver(false);
                GetComponent<RVOController>().enabled = true;
                GetComponentInChildren<EnemyInput>().collider.enabled = true;
            }

            return;
        }

        if (shocked) // if the enemy has been shocked, count it down and delete the fx once it's over
        {
            shockTimer += Time.deltaTime;

            // The shock effect is re-placed 2 units above the enemy every frame, so it follows
            // movement for the one second it lasts.
            priv_coilFX.transform.position = (gameObject.transform.position + new Vector3(0, 2.0f, 0));

            if (shockTimer >= 1.0f)
            {
                shocked = false;
                priv_coilFX.transform.position = new Vector3(999, 999, 999);
                priv_coilFX.SetActive(false);
                shockTimer = 0;
            }
        }

        // After 10 seconds shrunk, the model tweens back to unit scale over 2 seconds. The touch
        // box collider is halved at the same moment.
        if (shrunk && model != null)
        {
            shrinkTimer += Time.deltaTime;

            if (shrinkTimer >= 10.0f)
            {
                iTween.ScaleTo(model, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 2.0f, "delay", 0.0f, "easetype", iTween.EaseType.linear));

                GetComponentInChildren<EnemyInput>().gameObject.GetComponent<BoxCollider>().size /= 2.0f;

                shrinkTimer = 0;
                shrunk = false;

                priv_MinEffect.transform.position = Vector3.zero;
                priv_MinEffect.transform.rotation = Quaternion.identity;
                priv_MinEffect.transform.parent = null;
                priv_MinEffect.SetActive(false);
            }
        }

        // The axe effect is cleared after 4 seconds. This check is skipped when no axe effect
        // instance exists.
        if (axed && priv_axeFX != null)
        {
            axeTimer += Time.deltaTime;

            if (axeTimer >= 4.0f)
            {
                priv_axeFX.transform.position = Vector3.zero;
                priv_axeFX.SetActive(false);
                axed = false;
                axeTimer = 0;
            }
        }

        // While blown up, the model is snapped to 0.5 units above the ground under modelRoot each
        // frame, found by a downward ray of up to 1000 units against the layer-8 mask. Nothing
        // else runs.
        if (_epath.GetBlownStatus() == true)
        {
            blownUpTimer += Time.deltaTime;

            RaycastHit hit;
            if (Physics.Raycast(modelRoot.transform.position, new Vector3(0, -1, 0), out hit, 1000f, (1 << 8)))
            {
                moveableModel.transform.position = new Vector3(moveableModel.transform.position.x,
                    hit.point.y + 0.5f, moveableModel.transform.position.z);

            }

            // Ending on the 4 second limit or on death puts the model back at the root position.
            // Death handling can then take over on the next frame.
            if (blownUpTimer >= 4.0f || _epath.GetDeathStatus() == true)
            {
                _epath.SetBlownUp(false);
                blownUpTimer = 0;

                moveableModel.transform.position = this.transform.position;
            }

            return;
        }
        else if (_epath.GetDeathStatus() && _epath.GetBlownStatus() == false)
        {
            // Death handling waits until one of the three death animations is playing. Until then,
            // a dead enemy just returns here every frame.
            if (_epath.lastAnim == "Death" || _epath.lastAnim == "BlownDeath" || _epath.lastAnim == "DescendDeath")
            {
                diedTimer += Time.deltaTime;
                GetComponentInChildren<EnemyInput>().gameObject.collider.enabled = false;
                GetComponent<RVOController>().enabled = false;
                iTween.Stop(this.gameObject);

                RaycastHit hit;
                if (Physics.Raycast(modelRoot.transform.position, new Vector3(0, -1, 0), out hit, 1000f, (1 << 8)))
                {
                    moveableModel.transform.position = new Vector3(moveableModel.transform.position.x,
                        hit.point.y + 0.5f, moveableModel.transform.position.z);

                }

                // At 1.25 seconds, rewards drop once at the feet, 0.45 units up, with the same
                // level multiplier as DieAndAwardRewards. Enemies in a tower get none. Blinking
                // then toggles every 0.2 seconds.
                if (diedTimer >= 1.25f)
                {
                    if (doOnce == false)
                    {
                        if (inTower == false)
                        {
                            Vector3 pos = (_epath.GetFeetPosition()) + new Vector3(0, 0.45f, 0);
                            float rewardMultiplier = 1.0f;
                            string levelName = Application.loadedLevelName;

                            if (levelName.Contains("Level"))
                            {
                                string[] levelParts = levelName.Split('-');
                                Debug.Log(levelParts[0]);

                                if (levelParts[0] == "Level 1")
                                    rewardMultiplier = 1.5f;
                            }

                            m_Combat.SpawnAntiMatter(pos, darkMatterDropRate, (int)(darkMatterValue * rewardMultiplier), false);

                            m_Combat.SpawnGold(pos, goldDropRate, (int)(goldValue * rewardMultiplier), false);
                        }

                        doOnce = true;
                    }

                    blinkTimer += Time.deltaTime;

                    if (blinkTimer >= 0.2f)
                    {

                        modelMesh.gameObject.SetActive(blink);
                        weaponMesh.gameObject.SetActive(blink);
                        // The grenade blinks with the body because it is still parented to the
                        // attach point.
                        m_Grenade.gameObject.SetActive(blink);
                        blink = !blink;

                        blinkTimer = 0;
                    }
                }

                // DestroySelf is started on every frame from 2.5 seconds onward until the object
                // is gone.
                if (diedTimer >= 2.5f)
                {
                    StartCoroutine(DestroySelf());
                }
            }

            return;
        }

        // The love effect runs on one timeline. Multiple hearts show from 0.6 to 2 seconds,
        // nothing changes from 2 to 3, and a single heart shows from 3 to 10. At 10 the effect
        // clears and the love state ends. The enemy does nothing else during this time.
        if (_epath.GetInLove() && priv_multiHeartFx != null && priv_singleHeartFx != null)
        {
            loveTimer += Time.deltaTime;

            if (loveTimer >= 0.6f && loveTimer < 2.0f)
            {
                priv_multiHeartFx.SetActive(true);
                priv_multiHeartFx.transform.position = transform.position;
                priv_multiHeartFx.transform.parent = transform;
            }
            else if (loveTimer >= 3.0f && loveTimer < 10)
            {
                priv_multiHeartFx.transform.position = Vector3.zero;
                priv_multiHeartFx.transform.parent = null;
                priv_multiHeartFx.SetActive(false);

                priv_singleHeartFx.SetActive(true);
                priv_singleHeartFx.transform.position = transform.position + new Vector3(0, 0.1f, 0);
                priv_singleHeartFx.transform.parent = transform;
            }
            else if (loveTimer >= 10)
            {
                priv_singleHeartFx.transform.position = Vector3.zero;
                priv_singleHeartFx.transform.parent = null;
                priv_singleHeartFx.SetActive(false);

                _epath.SetInLove(false);

                loveTimer = 0;
            }

            return;
        }
        else
        {
            loveTimer = 0;
        }

        // A slow lasts 10 seconds. Ending it resets the main camera's audio pitch and restores
        // next_shoot from shootTime, which removes the extra 4 seconds added while slowed.
        if (slowed == true)
        {
            slowTimer += Time.deltaTime;

            if (slowTimer >= 10)
            {
                priv_SlowEffect.transform.position = Vector3.zero;
                priv_SlowEffect.transform.rotation = Quaternion.identity;
                priv_SlowEffect.transform.parent = null;
                priv_SlowEffect.SetActive(false);

                Camera.main.audio.pitch = 1.0f;
                slowed = false;
                next_shoot = shootTime;
                slowTimer = 0;
            }
        }

        // While debuffed, the height is clamped to 5 at the position Gravitate saved, and nothing
        // else runs.
        if (_epath.GetDebuffStatus())
        {
            if (transform.position.y > 5)
            {
                transform.position = new Vector3(savedPosition.x, 5, savedPosition.z);
            }
            return;
        }

        // A stun freezes all later behaviour for 6 seconds. Ending it restores the RVO maximum
        // speed to 7.
        if (_epath.GetStunned() == true)
        {
            stunTimer += Time.deltaTime;

            if (stunTimer >= 6.0f)
            {
                stunFX.SetActive(false);
                _epath.SetStunned(false);

                stunTimer = 0;
                rvo.maxSpeed = 7.0f;
            }

            return;
        }


        // Patrol only runs while not attacking. Each pass re-enables pathing and unlocks the RVO
        // controller in case a pause or stop had locked it.
        if (inPatrol == true && m_isAttacking == false && isPaused == false)
        {
			_epath.canMove = true;
			_epath.canSearch = true;

			if(_epath.rvocont != null)
				_epath.rvocont.locked = false;
			

            // Arrival is tested on the horizontal plane only, within 2 units of the current patrol
            // target.
            if (Vector3.Distance(transform.position, new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z)) <= 2f)
            {
                inPatrolPosition = true;

                // With a partner, the pause timer only advances while both enemies are at their
                // patrol points, so the pair leaves each node together.
                if (patrolPartner != null)
                {
                    if (patrolPartner.GetComponent<Enemy>().inPatrolPosition == true)
                    {
                        // This timer uses fixedDeltaTime even though it runs in Update, so the 3
                        // second pause depends on the frame rate. pauseTimer is reset once the
                        // pause is reached.
                        pauseTimer += Time.fixedDeltaTime;

                        if (pauseTimer >= 3)
                        {
                            pauseTimer = 0;
                            // At the last node the route flips and the counter steps back, so
                            // the patrol walks the path back to the first node.
                            if (nodeCounter >= patrolPathList.Count - 1)
                            {
                                switchRoute = true;
                            }
                            else if (nodeCounter <= 0)
                            {
                                switchRoute = false;
                            }

                            if (switchRoute == false)
                            {
                                // With 3 nodes, the targets run 0, 1, 2, 1, 0, 1 and so on. The
                                // route flag flips at either end while the counter walks up and
                                // then back down. Indexing assumes the path has at least one child
                                // node.
                                currentTarget = patrolPathList[nodeCounter].transform;

                                ++nodeCounter;
                            }
                            else
                            {
                                currentTarget = patrolPathList[nodeCounter].transform;

                                nodeCounter = Mathf.Max(nodeCounter - 1, 0);
                            }

							// The path target keeps the enemy's own height, so only the horizontal
							// position of the patrol node is used.
							_epath.target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
                        }
                    }
                }
                else
                {
                    // This is the same node-stepping logic as the partner case, but the pause only
                    // needs this enemy to be in position.
                    pauseTimer += Time.fixedDeltaTime;

                    if (pauseTimer >= 3)
                    {
                        if (nodeCounter >= patrolPathList.Count - 1)
                        {
                            switchRoute = true;
                        }
                        else if (nodeCounter <= 0)
                        {
                            switchRoute = false;
                        }

                        if (switchRoute == false)
                        {
                            currentTarget = patrolPathList[nodeCounter].transform;

                            ++nodeCounter;
                        }
                        else
                        {
                            currentTarget = patrolPathList[nodeCounter].transform;

                            nodeCounter = Mathf.Max(nodeCounter - 1, 0);
                        }

						_epath.target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);

                        pauseTimer = 0;
                    }
                }
            }
            else
            {
                inPatrolPosition = false;
            }

            // A zero vector is passed while patrolling instead of a direction to the player.
            _epath.RotateTowardsPlayer(Vector3.zero);

            _epath.SetPatrolStatus(true);
        }
        else
        {
            _epath.SetPatrolStatus(false);
            // Marked as in position while not patrolling, so a patrol partner waiting on this
            // enemy is never held up.
            inPatrolPosition = true;
        }
        //When grenade is active, run away from it
        if (m_Grenade.isGrenadeActive())
        {
			// While its own grenade is live, the health bar stays visible. If the grenade reports
			// its explosion phase and lies within 15 horizontal units, the enemy paths to a point
			// 15 units away along the direction away from it.
			m_fHealthFadeOut = 3.0f;
            if (isAvoiding == false)
            {
                Vector3 enemy= m_Grenade.transform.position;
                enemy.y = transform.position.y;

                Vector3 dir = transform.position - enemy;
                float distance = dir.magnitude;
                if (distance < 15 && m_Grenade.GetExplosionTime() == true)
                {
                    m_isAttacking = true;
                    _epath.canMove = true;
                    _epath.canSearch = true;
                    _epath.SetPause(false);
                    // Example: standing at the origin with the grenade at (3, 4) on the ground
                    // plane, the direction is (-3, -4). The enemy then heads to (-9, -12), 15
                    // units away from its own position.
                    _epath.target.position = dir.normalized * 15 + transform.position;
                    _epath.SearchPath();
                    return;
                }
            }
            else
            {
                return;
            }

        }
        else if (m_isAttacking == true)
        {
            // While attacking and no grenade is live, the path target follows the closest player
            // every frame.
            _player = m_Combat.GetClosestPlayer(transform.position);
            if (_player != null)
			{
                _epath.target.position = _player.transform.position;
			}
            
            isAvoiding = false;
        }
        else
        {
            isAvoiding = false;
            
        }

        // A new closest player is chosen unless the enemy is attacking a live player, so an
        // ongoing attack keeps its current target.
        if (m_isAttacking == false || _player == null || _player.GetComponent<AstarAI>().GetDeathStatus() == true)
        {
            _player = m_Combat.GetClosestPlayer(transform.position);
        }

        if (_player != null)
        {
            Vector3 playerVec = _player.transform.position - transform.position;
            float sqDistance = playerVec.sqrMagnitude;
            float distance = playerVec.magnitude;

            bool hasVision = false;

            // When the enemy is idle, unprovoked and attackable and HalfSpaceTest passes for the
            // player against the head's forward direction, it only turns in place and ends the
            // frame.
            if (m_isAttacking == false && bHit == false && m_Attackable == true && HalfSpaceTest(_player.transform.position, transform.position, m_FrontFacing.forward))
            {
                _epath.RotateTowardsPlayer(Vector3.zero);

                return;
            }


            // An Unlimited aggro distance forces attack mode on every frame a player exists, and
            // it unlocks movement toward that player.
            if (AggroDistance == Distance.Unlimited && _player != null)
            {
                m_isAttacking = true;

                _epath.target.position = _player.transform.position;
                _epath.RotateTowardsPlayer(playerVec);
                _epath.rvocont.locked = false;
                _epath.canSearch = true;
            }

            // Aggro starts on squared distance or on bHit. It needs the player not to be
            // stealthed, and it commits to attacking only when CheckLineOfSight also passes.
            if ((m_isAttacking == false && sqDistance < m_AggroDistance) || (m_isAttacking == false && bHit == true))
            {
                if (playerRef.GetStealthStatus() == false)
                {
                    _epath.target.position = _player.transform.position;
                    _epath.RotateTowardsPlayer(playerVec);

                    m_fHealthFadeOut = 3.0f;

                    if (CheckLineOfSight(distance))
                    {
                        m_isAttacking = true;

                        // In level 1-1, the first aggro during the ThrowGrenade tutorial step also
                        // aggroes enemies within 50 units and advances the tutorial 0.4 seconds
                        // later.
                        if (Application.loadedLevelName == "Level 1-1")
                        {
                            if (m_Tutorial != null)
                            {
                                TutorialManager tutorial = m_Tutorial.GetComponent<TutorialManager>();

                                if (tutorial != null)
                                {
                                    if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.ThrowGrenade && bTutorial == false)
                                    {
                                        bTutorial = true;
                                        m_Combat.AggroArea(transform.position, 50.0f);

                                        StartCoroutine(WaitTutorial());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Out of aggro range and not attacking, the enemy does not turn toward the player
                // and the health bar starts hiding.
                _epath.RotateTowardsPlayer(Vector3.zero);
                m_fHealthFadeOut = 0.0f;
            }

            if (m_isAttacking == true)
            {
                inAttackMode = true;

                hasVision = CheckLineOfSight(distance);

                _epath.RotateTowardsPlayer(playerVec);

                // Firing needs both squared distance inside m_FireDistance and line of sight.
                // Without sight, the enemy keeps chasing the player's position.
                if (sqDistance < m_FireDistance)
                {
                    m_fHealthFadeOut = 3.0f;

                    if (hasVision == true)
                    {
                        if (Application.loadedLevelName == "Level 1-1")
                        {
                            if (m_Tutorial != null)
                            {
                                TutorialManager tutorial = m_Tutorial.GetComponent<TutorialManager>();

                                if (tutorial != null)
                                {
                                    // The tutorial is told about grenadier aggro during the
                                    // WaitForFiveSeconds step or any step with an index below 3.
                                    if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.WaitForFiveSeconds || tutorial.m_nIndex < 3)
                                    {
                                        tutorial.ReportGrenadierAggro();
                                    }

                                    if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.ThrowGrenade && bTutorial == false)
                                    {
                                        bTutorial = true;
                                        m_Combat.AggroArea(transform.position, 50.0f);

                                        StartCoroutine(WaitTutorial());
                                    }
                                }
                            }
                        }


                        if (!playerRef.GetStealthStatus())
                        {
                            playerRef.SetStealthStatus(false);

                            // Inside the squared stop distance the enemy holds position while
                            // still attacking, and beyond it keeps approaching.
                            if (sqDistance < m_StopDistance)
                            {
                                _epath.SetPause(true);

                            }
                            else
                            {
                                _epath.SetPause(false);
                            }

                            _epath.SetAttackingStatus(true);

                            // During the UseAbility, OpenStore and ThrowGrenade tutorial steps,
                            // throwing is blocked and the cooldown keeps being pushed 7 to 10
                            // seconds ahead. The first throw after those steps therefore waits a
                            // full cooldown.
                            if (Application.loadedLevelName == "Level 1-1")
                            {
                                if (m_Tutorial != null)
                                {
                                    TutorialManager tutorial = m_Tutorial.GetComponent<TutorialManager>();

                                    if (tutorial != null)
                                    {
                                        if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.UseAbility ||
                                            tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenStore ||
                                            tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.ThrowGrenade)
                                        {
                                            isThrowing = false;

                                            next_shoot = Time.time + Random.Range(7f, 10f);
                                            shootTime = next_shoot;
                                        }
                                        else
                                            isThrowing = true;
                                    }
                                }
                                else if (_epath.GetIsJumping() == false)
                                    isThrowing = true;
                            }
                            // A throw fires when the cooldown has expired, or at any time while
                            // can_shoot is set. Each throw also restores the original aggro
                            // distance for enemies not in a tower.
                            if (isThrowing)
                            {
                                if (Time.time >= next_shoot && isPaused == false)
                                {
                                    if (inTower == false)
                                        AggroDistance = OrigAggroDist;

                                    // This mirrors the cooldown in DesperateShooting. shootTime
                                    // keeps the unslowed time so the slow timer can restore it.
                                    next_shoot = Time.time + Random.Range(7f, 10f);
                                    shootTime = next_shoot;

                                    if (slowed == true)
                                    { next_shoot = next_shoot + 4; }
                                    ThrowGrenade();
                                }
                                else if (can_shoot == true && isPaused == false)
                                {
                                    if (inTower == false)
                                        AggroDistance = OrigAggroDist;

                                    if (_epath.GetPause() == true)
                                    {
                                        _epath.SetFiringStatus(true);
                                    }
                                    else
                                        _epath.SetFiringStatus(false);

                                    ThrowGrenade();
                                }
                            }
                        }
                    }
                    else if (hasVision == false)
                    {
                        _epath.RotateTowardsPlayer(playerVec);
                        _epath.target.position = _player.transform.position;
                    }
                }
                else
                {
                    // Outside firing range, aggro is dropped only past the squared m_fStopAggro
                    // distance. Enemies with unlimited aggro never give up the chase.
                    if (AggroDistance != Distance.Unlimited)
                    {
                        if (sqDistance > m_fStopAggro)
                        {
                            bHit = false;
                            m_isAttacking = false;

                            _epath.SetAttackingStatus(false);
                            _epath.SetFiringStatus(false);

                            // A non-patrolling enemy re-targets its own position so it stands
                            // still. A patrolling one resumes patrol on the next frame now that
                            // attacking is false.
                            if (inPatrol == false)
                                _epath.target.position = this.transform.position;

                            _epath.SetPause(true);
                        }
                        
                    }
                }
            }
        }
    }
}
