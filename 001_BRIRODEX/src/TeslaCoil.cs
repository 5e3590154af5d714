/*
 * Works as a tappable coil: a touch sends AddTarget with this object to the combat manager, and
 * Activate starts a half-second discharge. During the discharge the idle effect is hidden and the
 * attack effect shown. On its first frame, everything tagged as a player, companion or enemy
 * within 5 units is shocked once, guarded by doOnce.
 */
using UnityEngine;

[RequireComponent(typeof(InputManager))]
public class TeslaCoil : MonoBehaviour {

    public Animation idleFx;
    public Animation attackFx;

    private bool beenHit;
    private float bennHitTimer;
    private InputManager iManager;
    private bool doOnce;

	// Use this for initialization
	void Start () {
        iManager = GetComponent<InputManager>();
        iManager.onTouchStart += OnTouchStart;
        attackFx.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {

        if (beenHit)
        {
            bennHitTimer += Time.deltaTime;

            idleFx.Stop();
            idleFx.gameObject.SetActive(false);
            attackFx.gameObject.SetActive(true);

            // doOnce keeps the overlap check to a single frame of each discharge, so nothing is
            // shocked twice by the same hit.
            if (!doOnce)
            {
                // Shock enemies within area.
                Collider[] cols = Physics.OverlapSphere(transform.position, 5);
                foreach(Collider col in cols)
                {
                    if (col.gameObject.tag == "Player" || col.gameObject.tag == "Companions")
                    {
                        col.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().SetShocked();
                    }
                    else if (col.gameObject.tag == "Enemies")
                    {
                        col.gameObject.GetComponent<EnemyInput>().rootObject.SendMessage("SetShocked", SendMessageOptions.DontRequireReceiver);
                    }
                }
                doOnce = true;
            }

            // After 0.5 seconds the effects swap back and all three fields reset, so a later
            // Activate can fire again.
            if (bennHitTimer >= 0.5f)
            {
                attackFx.Stop();
                attackFx.gameObject.SetActive(false);
                idleFx.gameObject.SetActive(true);
                beenHit = false;
                doOnce = false;
                bennHitTimer = 0;
            }
        }
	}

    void OnTouchStart(Gesture gest)
    {
        GameObject.Find("Combat Manager").SendMessage("AddTarget", this.gameObject);
    }

    public void Activate()
    {
        // Calls made while a discharge is running are ignored rather than restarting it.
        if (!beenHit)
        {
            beenHit = true;
        }
    }
}
