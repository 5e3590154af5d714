using UnityEngine;

/// <summary>
/// Sweeps a spotlight around searchStart, then tracks and fires at a hero it touches. It keeps
/// holding that hero until PlayerLeftArea is called.
/// </summary>
public class SpotlightSweep : MonoBehaviour {

    private float foundTime = 3.0f;	// How long after spotlight touched before moving on without getting "hit".
    private bool inPosition;		// Is the spotlight turned "on" to search?
    private float timer;			// Timer to ensure we still "keep the spotlight on player" for a few seconds.
    private CombatManager c_manager;
    private GameObject thisMesh;
    private MeshCollider thisCollider;
    private Vector3 upperLeft = Vector3.zero;	// Upper left corner of search pattern empty.
    private Vector3 upperRight = Vector3.zero;	// Upper right corner of search pattern empty.
    private Vector3 lowerLeft = Vector3.zero;	// Lower left corner of search pattern empty.
    private Vector3 lowerRight = Vector3.zero;	// Lower right corner of search pattern empty.
    private Vector3 searchStart;	// Starting point to sweep from.
    private bool searching;			// So we know when to setup search sweep.
	private bool foundPlayer;		// Based on trigger, if we found the player, stop searching.
	protected float next_shoot;		// How soon can we fire?
	public GameObject[] shoot_balls;	// Spotlight ball prefab.
	public GameObject shoot_ball;		// Spotlight ball prefab.
	public AudioSource gunAudio;
	public GameObject hitEffect;
	protected bool can_shoot;
	protected Vector3 last_player_pos;	// Where was the player at when we last tried to shoot them.
	private GameObject player;
    private GameObject lightShaft;
    private float startDistance;
    private Vector3 startScale;
    private int loopCounter;
    private bool isPaused;
	public Weapon weapon;
    private bool doOnce;

	// Use this for initialization
	void Start () {
		thisMesh = transform.GetChild (0).gameObject;
        thisCollider = GetComponent<MeshCollider>();
        c_manager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
        next_shoot = Time.time + Random.Range(0.5f, 2f);
        // The parent must have a UFOTransition. Shaft scaling in Update is measured against this
        // starting distance.
        lightShaft = transform.parent.gameObject.GetComponent<UFOTransition>().GetShaft();
        startDistance = Vector3.Distance(lightShaft.transform.position, transform.position);
        startScale = lightShaft.transform.localScale;
		weapon = transform.parent.GetComponentInChildren<Weapon>();
	}
	
	// Method to be called externally, telling us if the spotlight is in position and "on".
	public void SetInPosition(bool state)
	{
		inPosition = state;
	}

    // Method called externally, telling the spotlight where to start its sweeping pattern.
    public void SetSearchStart(Vector3 pos)
    {
        searchStart = pos;
    }

    // Method to set if we are "searching" with the spotlight or not.
    public void SetSearching(bool state)
    {
        searching = state;
    }

    // Method called externally when player left the are that spotlight is searching.
    public void PlayerLeftArea()
    {
        // Only this call raises timer in this class, so Update releases the hero on the next frame
        // in position.
        if (foundPlayer)
            timer = foundTime;
    }

    // Method to help pause things that the spotlight could affect.
    public void SetPause(bool state)
    {
        isPaused = state;
    }
	
	// Update is called once per frame
	void Update () {

        if (player == null)
            player = c_manager.getPlayer();

		// While the light is off, the sweep tween keeps running only if no hero is held. A held
		// hero freezes it where it is.
		if (!inPosition) 
		{
			thisMesh.SetActive(false);
			thisCollider.enabled = false;
			if (!foundPlayer)
			{
				iTween.Resume(gameObject);
			}
			else
			{
				iTween.Pause(gameObject);
			}
		}
		else
		{
            if (!isPaused)
            {                
                // spotlightSearch sets searching true in this same frame, so this MoveTo is issued
                // once each time a sweep restarts.
                if (!searching)
                {
                    iTween.MoveTo(gameObject, iTween.Hash("position", searchStart, "speed", 10.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
                    loopCounter = 0;
                }
                thisCollider.enabled = true;
                thisMesh.SetActive(true);

                // The shaft thins and lengthens as the light moves away. Example: 24 units beyond
                // the start distance gives newScale 2, which halves x and z and doubles y. Up to
                // 12 units beyond, Min and Max keep the start scale.
                float newScale = (Vector3.Distance(lightShaft.transform.position, transform.position) - startDistance) / 12;
                lightShaft.transform.localScale = new Vector3(Mathf.Min(startScale.x, startScale.x / newScale),
                                                              Mathf.Max(startScale.y, startScale.y * newScale), 
                                                              Mathf.Min(startScale.z, startScale.z / newScale));

                spotlightSearch();
            }
		}

        // Update position to follow player, is they are in sight.
        if (foundPlayer && inPosition && !isPaused)
        {
			// DoShoot alternates between arming and firing. At next_shoot it arms, and on the next
			// frame can_shoot forces the shot, so there is one shot per 0.5 to 2 s interval.
			if (Time.time >= next_shoot)
			{
				next_shoot = Time.time + UnityEngine.Random.Range (0.5f, 2.0f);
				DoShoot ();
			}
			else if (can_shoot)
				DoShoot ();

            // Releases the hero and glides back to searchStart. With searching false, the next
            // in-position frame restarts the sweep.
            if (timer >= foundTime)
            {
                foundPlayer = false;
                searching = false;
                iTween.MoveTo(gameObject, iTween.Hash("position", searchStart, "speed", 5.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
                timer = 0;
            }
        }
	}

    private void spotlightSearch()
    {        
        // Corners are rebuilt every frame from the collider's world bounds and the parent's axes.
        // The area is twice the bounds width across and one bounds depth front to back, all at
        // searchStart height.
        lowerLeft = searchStart - (transform.parent.right * thisCollider.bounds.size.x + transform.parent.forward * thisCollider.bounds.extents.z);
        lowerLeft.y = searchStart.y;
        lowerRight = searchStart + (transform.parent.right * thisCollider.bounds.size.x - transform.parent.forward * thisCollider.bounds.extents.z);
        lowerRight.y = searchStart.y;
        upperRight = searchStart + (transform.parent.right * thisCollider.bounds.size.x + transform.parent.forward * thisCollider.bounds.extents.z);
        upperRight.y = searchStart.y;
        upperLeft = searchStart - (transform.parent.right * thisCollider.bounds.size.x - transform.parent.forward * thisCollider.bounds.extents.z);
        upperLeft.y = searchStart.y;

        if (!foundPlayer)
        {
            // Each leg starts once the light is within 0.25 of the previous point, in the order
            // start, upper left, upper right, lower right, lower left.
            if (Vector3.Distance(transform.position, searchStart) < 0.25f)
            {
                iTween.MoveTo(gameObject, iTween.Hash("position", upperLeft, "speed", 8.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
            }
            else if (Vector3.Distance(transform.position, upperLeft) < 0.25f)
            {
                iTween.MoveTo(gameObject, iTween.Hash("position", upperRight, "speed", 8.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
            }
            else if (Vector3.Distance(transform.position, upperRight) < 0.25f)
            {
                iTween.MoveTo(gameObject, iTween.Hash("position", lowerRight, "speed", 8.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
            }
            else if (Vector3.Distance(transform.position, lowerRight) < 0.25f)
            {
                iTween.MoveTo(gameObject, iTween.Hash("position", lowerLeft, "speed", 8.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
            }
            else if (Vector3.Distance(transform.position, lowerLeft) < 0.25f && !foundPlayer)
            {
                // Reaching the last corner ends the sweep, hides the light and tells the parent
                // through SetFinish.
                transform.parent.GetComponent<UFOTransition>().SetFinish(true);
                thisMesh.SetActive(false);
                thisCollider.enabled = false;
            }
        }
        else
        {
            // While a hero is held, the light follows the hero's x and z at searchStart height.
            iTween.MoveUpdate(gameObject, iTween.Hash("position", new Vector3(player.transform.position.x, searchStart.y, player.transform.position.z),
                                                      "speed", 9.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
        }
		
        searching = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The hero reference comes from the TriggerHelper on the touching collider, not from the
        // collider itself.
        if(other.gameObject.tag == "Player" || other.gameObject.tag == "Companions" && inPosition)
        {        
            player = other.gameObject.GetComponent<TriggerHelper>().toAttach;
            if (inPosition)
            {
                foundPlayer = true;
                if (!doOnce)
                {
                    // doOnce is never cleared, so this spotlight joins attackerList at most once.
                    c_manager.attackerList.Add(gameObject);
                    doOnce = true;
                }
            }
            c_manager.AggroArea(transform.position, 1000.0f);
            // Stops the sweep tween so the tracking in spotlightSearch takes over.
            iTween.Stop(gameObject);
        }
    }

	/// <summary>
	/// The first call records last_player_pos and arms. The second fires the weapon at the current
	/// player.
	/// </summary>
	protected void DoShoot()
	{
		if (can_shoot)
		{
			can_shoot = false;
			weapon.target = player.transform;
			weapon.isEnemy = true;
			weapon.Fire ();
		}
		else
		{
			can_shoot = true;
			last_player_pos = player.transform.position;
		}
	}
}
