/*
 * Once unshielded, a tap sends the combat manager to this machine and opens an 8-second window in
 * which a player or companion entering its trigger activates it. An active machine keeps its audio
 * playing, and shows teslaFX while unshielded.
 */
using UnityEngine;

public class TeslaMachine : MonoBehaviour {

    public bool shielded = true;
    public GameObject teslaFX;
    public bool active;

	InputManager input;
    CombatManager cManager;

    bool touched;
    float touchTimer;

	// Use this for initialization
	void Start () {
        input = GetComponent<InputManager>();
		input.onTouchStart += OnTouchStart;
        cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if (active) {
			if(!audio.isPlaying)
				audio.Play();
		}
		
        if (touched)
        {
            touchTimer += Time.deltaTime;
            // Eight seconds after a tap, touched expires; entering the trigger after that does
            // nothing until the machine is tapped again.
            if (touchTimer >= 8.0f)
            {
                touched = false;
                touchTimer = 0;
            }
        }

        if (!shielded && active)
        {
            teslaFX.SetActive(true);
        }
	}

	protected void OnTouchStart(Gesture gesture)
	{
        if (!shielded)
        {
            cManager.GoToObject(this.gameObject);
            touched = true;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (!shielded && touched)
        {
            if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
            {
                active = true;
            }
        }
    }
}
