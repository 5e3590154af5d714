/*
 * Ties a trigger to a tank: each frame it copies the tank's position and rotation, and its trigger
 * callbacks drive the tank's VehicleControl. Touching a Player or Companions trigger offers entry,
 * enemies on layer 15 are run over while the tank is occupied, and layer 20 contacts set tooClose.
 * Touching a pickup fades out the ability and side-arm HUD panels. A tap reports the click to the
 * tank, and a double tap asks the Combat Manager to get out when allowed.
 */
using UnityEngine;

public class TriggerHelper_Tank : MonoBehaviour {
	public GameObject toAttach;

	InputManager input;
	GameObject  hudCam ;
	public GameObject blocker;
	public Vector3 blockerOrigScale;

	
	void Start () 
	{
		input = GetComponent<InputManager>();
		input.onTouchStart += OnTouchStart;
		input .onDoubleTap +=  OnDoubleTap ;
		hudCam  =  GameObject .FindGameObjectWithTag ( "HUDCamera" );
		// The first child is the blocker, and its collider must be a BoxCollider: the as cast
		// gives null otherwise, and reading size then throws.
		blocker  =  transform .GetChild ( 0 ).gameObject ;
		BoxCollider  b  =  blocker .collider  as  BoxCollider ;
		blockerOrigScale  =  b .size ;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform .position  =  toAttach .transform .position ;
		transform .rotation  =  toAttach .transform .rotation ;
				// Re-fetches the first child if the blocker was destroyed.
				if  ( blocker  ==  null )
					blocker  =  transform .GetChild ( 0 ).gameObject ;
	}

	void  OnTriggerEnter ( Collider other )
	{
		if ( other .gameObject .layer  == 20)
				{
						toAttach .GetComponent < VehicleControl > ().tooClose = true;
				}

				if (other .gameObject .tag  ==  "Player"  || other .gameObject .tag  ==  "Companions")
		{
				if ( other .GetComponent < TriggerHelper > ()  !=  null )
				{
						// Only a player or companion not already in a vehicle can trigger entry;
						// the return skips the layer checks below for these tags.
						bool inTank = other .GetComponent < TriggerHelper > ().toAttach.GetComponent<Player>().InVehicle ();
						if ( !inTank )
						{
								toAttach .GetComponent < VehicleControl > ().Triggered ( other );
						}
				}

			return ;
		} 
		else if ( other .gameObject .layer  == 15 )
		{
			if ( toAttach .GetComponent < VehicleControl > ().InVehicle ()  )
			{
				if ( other .GetComponent < EnemyInput > ()  !=  null )
				{
				if ( other .GetComponent < EnemyInput > ().rootObject .GetComponent < EnemyPathing > ()  !=  null )
				{
					// GetRunOver is checked first so an enemy already marked is skipped; otherwise
					// RunOver is called and the enemy's collider and RVOController are disabled.
					if ( !other .GetComponent < EnemyInput > ().rootObject .GetComponent < EnemyPathing > ().GetRunOver () )
					{
						other .GetComponent < EnemyInput > ().rootObject .GetComponent < Enemy > ().RunOver ();
						other .enabled  =  false ;
						other .GetComponent < EnemyInput > ().rootObject .GetComponent < RVOController > ().enabled  =  false ;
					}
				}
				}
			}
		} else if ( other .gameObject .layer  == 12 ) //pickup
		{
			if ( other .gameObject .tag  ==  "Pickup" )
			{
				UIWidget []  batch  =  hudCam .transform .FindChild ( "AbilityPanel" ).GetComponentsInChildren < UIWidget > ();

			foreach ( UIWidget  widget  in  batch )
			{
				Color  origColor  =  widget .color ;
				
				// Fades each widget to alpha 0 over one second and disables its parent's collider.
				TweenColor .Begin ( widget .gameObject ,  1f ,  new  Color (origColor.r ,  origColor.g ,  origColor.b , 0f ) );

				if ( widget .transform .parent .collider  !=  null )
				{
					widget .transform .parent .collider  .enabled  =  false ;
				}
			}
		
			batch  =  hudCam .transform .FindChild ( "SideArmPanel" ).GetComponentsInChildren < UIWidget > ();

			foreach ( UIWidget  widget  in  batch  )
			{
				Color origColor = widget .color ;
				TweenColor .Begin ( widget .gameObject ,  1f , new  Color (origColor.r ,  origColor.g ,  origColor.b ,  0f) );

				if ( widget .transform .parent .collider  !=  null )
				{
					widget .transform .parent .collider .enabled = false ;
				}
			}
			}
		}
	}

	/// <summary>
	/// Repeats the layer 20 and layer 15 handling every physics step. Contacts already inside when
	/// the tank becomes occupied are handled, and so is a layer 20 object still inside after
	/// another one exits.
	/// </summary>
	void  OnTriggerStay ( Collider other )
	{
		if ( other .gameObject .layer  == 20)
		{
			toAttach .GetComponent < VehicleControl > ().tooClose = true;
		}
		if ( other .gameObject .layer  == 15 )
		{
			if ( toAttach .GetComponent < VehicleControl > ().InVehicle ()  )
			{
				if ( other .GetComponent < EnemyInput > ()  !=  null )
				{
					if ( other .GetComponent < EnemyInput > ().rootObject .GetComponent < EnemyPathing > ()  !=  null )
					{
						if ( !other .GetComponent < EnemyInput > ().rootObject .GetComponent < EnemyPathing > ().GetRunOver () )
						{
							other .GetComponent < EnemyInput > ().rootObject .GetComponent < Enemy > ().RunOver ();
							other .enabled  =  false ;
							other .GetComponent < EnemyInput > ().rootObject .GetComponent < RVOController > ().enabled  =  false ;
						}
					}
				}
			}
		}
	}
		void OnTriggerExit ( Collider other)
		{
				// Clears tooClose when any layer 20 object leaves; OnTriggerStay sets it again on
				// the next step if another is still inside.
				if ( other .gameObject .layer  == 20)
				{
			toAttach .GetComponent < VehicleControl > ().tooClose = false;
				}
		}
	
	protected  void OnTouchStart ( Gesture  gesture )
	{
		toAttach .GetComponent < VehicleControl > ().ClickedOnTank ();
	}
	protected  void OnDoubleTap ( Gesture  gesture )
	{
		// Getting out needs the tank occupied, the combat manager's next player also in a vehicle,
		// and tooClose false.
		if ( toAttach .GetComponent < VehicleControl > ().InVehicle ()  &&  toAttach .GetComponent<VehicleControl>().c_manager.getNextPlayer().GetComponent<Player>().InVehicle () 
			&&  !toAttach .GetComponent < VehicleControl > ().tooClose )
		{
			GameObject .Find ( "Combat Manager" ).GetComponent < CombatManager > ().GetOutVehicle ( toAttach );
		}
	}
}
