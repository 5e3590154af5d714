/*
 * On trigger contact, shocks a player or companion through the Player found via
 * TriggerHelper.toAttach, or sends SetShocked to an enemy's EnemyInput root object.
 */
using UnityEngine;

public class StaticDischarge : MonoBehaviour {



    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            other.gameObject.GetComponent<TriggerHelper>().toAttach.GetComponent<Player>().SetShocked();
        }
        else if (other.gameObject.tag == "Enemies")
        {
            other.gameObject.GetComponent<EnemyInput>().rootObject.SendMessage("SetShocked", SendMessageOptions.DontRequireReceiver);
        }
    }
}
