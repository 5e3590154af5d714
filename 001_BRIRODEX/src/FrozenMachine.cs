using UnityEngine;

/// <summary>
/// A power machine locked in ice (Level 3-2). Once thawed (frozen cleared when the Frost Giant
/// King falls) it works like a TeslaMachine: a touch sends the squad to it and a squad member
/// reaching it within 8 s switches it on.
/// </summary>
public class FrozenMachine : MonoBehaviour
{
	public bool frozen = true;
	// Read by PowerUpObj; hides Component.active as TeslaMachine's own flag does.
	public new bool active;

	private InputManager input;
	private CombatManager cManager;
	private bool touched;
	private float touchTimer;

	void Start()
	{
		input = GetComponent<InputManager>();
		if (input != null)
		{
			input.onTouchStart += OnTouchStart;
		}
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
	}

	void Update()
	{
		if (touched)
		{
			touchTimer += Time.deltaTime;
			if (touchTimer >= 8.0f)
			{
				touched = false;
				touchTimer = 0;
			}
		}
	}

	protected void OnTouchStart(Gesture gesture)
	{
		if (!frozen)
		{
			cManager.GoToObject(gameObject);
			touched = true;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!frozen && touched && (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions"))
		{
			active = true;
		}
	}
}
