using UnityEngine;

/// <summary>
/// This is a custom Seeker script made for the Vehicle (or Ground) units only.
/// </summary>
[RequireComponent (typeof(Seeker))]
public class VehiclePathing : AIPath {
	
	public Transform transform_copy;	// Allows us to move the unit types properly ???
	private bool inUse;					// Determines if one vehicle is in route to a subsequent vehicle.
	private Vector3 originalPosition;	// Where the unit is to return after combat, always preserved.
    public GameObject turret;
    private Vector3 lastOrientation = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
    public float sleepVelocity = 0.2F;
	
	protected override void Start () {
		// Each vehicle clones the scene's "Player Target" and places the copy one unit in front of
		// itself. The path request must come before base.Start so the seeker has a target position
		// from the first frame.
		target = GameObject.Find("Player Target").transform;
		target = Instantiate(target, transform.position + transform.forward, Quaternion.identity) as Transform;
        seeker.StartPath(GetFeetPosition(), target.position);
		
        base.Start();
	}
	
	/// <summary>
	/// Tells the unit that another vehicle pathing script is in use.
	/// </summary>
	public void InUse(bool state) {
		inUse = state;
	}

	/// <summary>
    /// Sets the original position of the unit.
    /// </summary>
    /// <param name="pos">
    /// A <see cref="Vector3"/>
    /// </param>
	public void SetOrigPos(Vector3 pos) {
        originalPosition = pos;
    }

	/// <summary>
    /// Gets the original position of the unit.
    /// </summary>
    /// <returns>
    /// A <see cref="Vector3"/>
    /// </returns>
    public Vector3 GetOrigPos() {
        return originalPosition;
    }

    /// <summary>
    /// Controls the unit's movement, updates the unit when it can move.
    /// </summary>
	protected void Update () {
		// The vehicle moves only while both canMove and inUse are set. Otherwise it still feeds a
		// zero move to the RVO controller so its velocity settles at zero.
		if(canMove && inUse) {
			Vector3 dir = CalculateVelocity(tr.position);
			
			if (targetDirection != Vector3.zero) {
                RotateTowards(targetDirection);
            }
			
			// A desired speed below sleepVelocity (0.2) is treated as standing still. This stops
			// jitter near the end of the path.
			if(dir.sqrMagnitude > sleepVelocity*sleepVelocity) {
	        }
	        else{
	        	dir = Vector3.zero;
	        }
			
	        rvoController.Move(dir);
	        velocity = rvoController.velocity;

			// Any movement at all drops the vehicle out of its attack pose.
			if(velocity != Vector3.zero){
				GetComponent<VehicleControl>().setAttackPose(false);
			}
		}
        else {
            rvoController.Move(Vector3.zero);
            velocity = rvoController.velocity;              
        }
	}
	
	public void newTargetSelected() {
	}

    /// <summary>
    /// Rotates the unit towards the target place. 
    /// </summary>
    /// <param name="dir">
    /// A <see cref="Vector3"/>
    /// </param>
    protected void RotateTowards (Vector3 dir) {
        // No turning happens while the vehicle sits exactly on its original position. This keeps a
        // newly placed takeover tank facing the way the destroyed enemy faced.
        if(transform.position != originalPosition) {
			Quaternion rot = tr.rotation;
			Quaternion rot2 = Quaternion.LookRotation(dir);
			// The copy transform is used only to turn the look rotation into a forward vector for
			// savedForward.
			transform_copy.rotation = rot2;
			savedForward = transform_copy.forward;
			Quaternion r = tr.rotation;
	        Quaternion rot3 = Quaternion.LookRotation(dir);	
	        // The hull turns by turningSpeed times the frame time per call and keeps only yaw,
	        // so slopes never tilt it.
	        rot = Quaternion.Slerp(rot, rot2, turningSpeed * Time.deltaTime);
			Vector3 euler = rot.eulerAngles;
			euler.z = 0;
			euler.x = 0;
			rot = Quaternion.Euler(euler);
			tr.rotation = rot;
		}
    }

    /// <summary>
    /// Rotates the unit towards the enemy. 
    /// </summary>
    /// <param name="dir">
    /// A <see cref="Vector3"/>
    /// </param>
	public void RotateTowardsEnemy(Vector3 dir) {	
		if(dir == Vector3.zero) { //use this to reset
			Quaternion l_rot = turret.transform.localRotation; // to get local rotation of the turret.
			// When there is no path direction, the tank's own Euler angles are used as
			// targetDirection, so the later zero check stops skipping rotation.
			if(targetDirection == Vector3.zero) { // When no target direction but weapon is orientated towards a target.
				targetDirection = transform.localRotation.eulerAngles;		// This gives direction of tank exactly
			}
            Quaternion backRot = Quaternion.Inverse(turret.transform.parent.rotation) * transform.rotation;
            l_rot = Quaternion.Slerp(l_rot, backRot, 10 * Time.fixedDeltaTime);
			Vector3 euler = l_rot.eulerAngles;
			euler.z = 0;
			euler.x = 0;
			l_rot = Quaternion.Euler(euler);
			turret.transform.localRotation = l_rot;
		}
		else { //otherwise we are aiming at the player	
	        Quaternion l_rot = turret.transform.rotation;
	        Quaternion rot = Quaternion.LookRotation(dir);
	        l_rot = Quaternion.Slerp(l_rot, rot, 10 * Time.fixedDeltaTime);
			Vector3 euler = l_rot.eulerAngles;
			euler.z = 0;
			euler.x = 0;
			l_rot = Quaternion.Euler(euler);
			turret.transform.rotation = l_rot;
		}
	}
}
