/*
 * Moves a targeting marker each frame while an ability is being aimed: SetSize picks and sizes a
 * child marker by ability type, and Update then places it under the mouse cursor, or on the combat
 * manager's next player for type 2. When aiming stops, Update parks the marker at the world
 * origin, turns off its line drawing and forgets it. So isUsingAbility must be true by the next
 * Update after SetSize, or the chosen marker is dropped.
 */
using UnityEngine;

public class AbilityUseHandler : MonoBehaviour {
	
	public GameObject abilityMarker;
	public bool isUsingAbility;
	public LayerMask myLayerMask;
	private int nType;
	private Vector3 newPos;
	private RaycastHit hit = new RaycastHit();
	GameObject combatmanager;
	
	
	void Start () {
		combatmanager = GameObject.Find("Combat Manager");
	}

	void Update () {

		if(isUsingAbility)
		{		
			if (nType != 2)
			{
				//SPELL INDICATOR
 			   Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// If the ray misses every layer in myLayerMask within 1000 units, newPos keeps its
				// last value, so the marker stays where it was.
				if (Physics.Raycast(ray, out hit, 1000, myLayerMask.value))
				{
					newPos = hit.point;
				}
				if(abilityMarker != null)
			    {
					abilityMarker.transform.position = newPos + new Vector3(0,.1f,0);
			    }
			}
			else
			{
				
				abilityMarker.transform.position = combatmanager.GetComponent<CombatManager>().getNextPlayer().transform.position;
			}
		}
		else 
		{
			if(abilityMarker != null)
			{
				abilityMarker.transform.position = Vector3.zero;
				abilityMarker.SendMessage("DrawLine",false,SendMessageOptions.DontRequireReceiver);
				abilityMarker = null;
			}
		}
				
	}
	
	public void SetSize(int type, float radius)
	{
		nType = type;
		// Types 0 and 2 size the "AOE" child the same way: the projector's orthographic size and
		// the sphere collider radius both take radius, so the drawn circle matches the collider.
		// Any type other than 0, 1 or 2 leaves the marker unchanged.
		switch(type)
		{
			//AOE
			case 0:
				abilityMarker = transform.Find("AOE").gameObject;
				abilityMarker.transform.GetComponentInChildren<Projector>().orthographicSize = radius;
				SphereCollider col0 = abilityMarker.collider as SphereCollider;
				col0.radius = radius;
				break;
			//Line
			case 1:
				abilityMarker = transform.Find("Line").gameObject;
				abilityMarker.SendMessage("DrawLine",true);
				break;
			case 2:
				abilityMarker = transform.Find("AOE").gameObject;
				abilityMarker.transform.GetComponentInChildren<Projector>().orthographicSize = radius;
				SphereCollider col = abilityMarker.collider as SphereCollider;
				col.radius = radius;
				break;
		}
	}
}
