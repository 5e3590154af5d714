/*
 * Keeps a trigger object on its target: each frame it follows the target, but once the target's
 * AstarAI reports death it parks at newPosition with a wider scale. Taps come from the
 * InputManager on the same object. A tap closes any Viking popup, then either breaks a frozen
 * target out or shows health bars and, for a dead target, opens revival through the HUD.
 */
using UnityEngine;

public class TriggerHelper : MonoBehaviour {
        public GameObject toAttach;
        AstarAI AIComp;
        InputManager input;

        Vector3 originalScale;
        public Vector3 newPosition;

        int tapCount;
        void Start () {
                input = GetComponent<InputManager>();
                input.onTouchStart += OnTouchStart;
            // Only Player or Companions targets get AIComp, so for any other tag the frozen and
            // death branches never run.
            if (toAttach.tag == "Player" || toAttach.tag == "Companions")
                AIComp = toAttach.gameObject.GetComponent<AstarAI>();

            originalScale = transform.localScale;
        }

        void Update () {
                // AIComp is set only for Player or Companions tags; any other target leaves it
                // null and the trigger simply follows the target.
                if ( AIComp != null && AIComp .GetDeathStatus () )
                {
                        // Drops the trigger below newPosition by the collider's half-height minus
                        // 2.5; with extents.y of 3 it sits 0.5 below. The scale grows by 2 on x
                        // and 2.5 on z.
                        transform .position  =  newPosition  -  new  Vector3 (0 ,  collider.bounds .extents .y - 2.5f ,  0 );
                        transform .localScale  =  new  Vector3 (originalScale.x + 2 ,  originalScale .y ,  originalScale.z + 2.5f );
                }
	   else {
		transform .position  =  toAttach .transform .position ;
		transform .localScale  =  originalScale ;
	    }
        }

        protected void OnTouchStart ( Gesture gesture )
        {
                GameObject  popup  =  GameObject .Find ( "VikingPopup(Clone)" );
                if ( popup  !=  null )
                {
                        Destroy ( popup );
                        Resources .UnloadUnusedAssets ();
                }


                if ( AIComp != null && AIComp .GetFrozen () )
                {
                        tapCount ++ ;

                        // tapCount starts at 0 and is raised before this check, so each tap while
                        // frozen calls SetBreakOut(true).
                        if ( tapCount  >=  1 )
                        {
                                AIComp .SetBreakOut ( true );
                                tapCount  =  0 ;
                        }

                }
                else {
                        tapCount  =  0 ;
                        // Sent to the target's parent and all of its children; objects without the
                        // handler are ignored.
                        toAttach .transform .parent .BroadcastMessage ( "SetHealthBarActive" , true , SendMessageOptions .DontRequireReceiver );


                        if ( AIComp != null && AIComp.GetDeathStatus () )
                        {
                                //invoke revive on members button psssh
                                GameObject.FindGameObjectWithTag("HUDCamera").transform.GetComponentInChildren<HUDManager>().OpenRevival(toAttach.gameObject);

                        }
                }
        }

        void OnTriggerEnter ( Collider other )
        {
        }
}
