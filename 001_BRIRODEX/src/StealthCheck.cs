/*
 * Turns stealth on for a player or companion inside this trigger, but only while the combat
 * manager reports no attackers and that Player is not in an attack pose. Enter and stay run the
 * same check, so stealth is granted as soon as both conditions hold while the character is inside.
 */
using UnityEngine;

public class StealthCheck : MonoBehaviour {

    CombatManager cManager;

	// Use this for initialization
	void Start () {
        cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            if (cManager.noAttackers() && !other.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().getAttackPose())
            {
                other.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().SetStealthStatus(true);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            if (cManager.noAttackers() && !other.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().getAttackPose())
            {
                other.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().SetStealthStatus(true);
            }
        }
    }
}
