using UnityEngine;

/// <summary>
/// Path follower of the robot monkeys: walks to target through its RVOController while allowed to
/// and picks the animation for the state EnemyMonkey sets (laser, throw, blown up, dead, ...).
/// </summary>
public class MonkeyPathing : PathingBase
{
	/// <summary>
	/// While jumping out of a portal the monkey is carried by a tween and does not path.
	/// </summary>
	public void SetIsJumping(bool state)
	{
		isJumping = state;
		if(state)
			canMove = false;
	}

	/// <summary>
	/// A monkey pulled into a black hole descends; otherwise it dies as the other enemies do.
	/// </summary>
	protected override string DeathClip()
	{
		return inBlackHole ? "DescendDeath" : base.DeathClip();
	}
}
