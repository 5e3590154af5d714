using UnityEngine;

/// <summary>
/// Path follower of the enemy soldiers and, through CommanderPathing and GiantPathing, of the
/// bosses. It walks to target through its RVOController while allowed to and picks the animation
/// for the state the Enemy script sets (firing, blown up, dead, stunned, roaring, ...).
/// </summary>
public class EnemyPathing : PathingBase
{
	/// <summary>
	/// Clip the boss plays while it stands exposed between attacks; empty for soldiers.
	/// </summary>
	protected string m_BossIdleClip = string.Empty;

	protected bool isRoaring;
	protected bool isSweeping;
	protected bool isBossIdle;
	protected float jumpTime;

	public void SetRoar(bool state)				{ isRoaring = state; }
	public void SetSweep(bool state)			{ isSweeping = state; }
	public void SetBossIdle(bool state)			{ isBossIdle = state; }

	/// <summary>
	/// While jumping out of a portal the enemy is carried by a tween and does not path. distance
	/// over jumpSpeed is the time the jump takes, e.g. 24 units at 8 take 3 seconds, after which it
	/// lands by itself if the portal has not released it yet.
	/// </summary>
	public void SetIsJumping(bool state, float distance, float jumpSpeed)
	{
		isJumping = state;
		jumpTime = jumpSpeed > 0 ? distance / jumpSpeed : 0;
		if(state)
			canMove = false;
	}

	public void setSeperationVelocity(Vector3 vel)
	{
		seperationVelocity = vel;
	}

	protected override void UpdateJump()
	{
		// A jump given a length lands by itself once that time is over.
		if(isJumping && jumpTime > 0)
		{
			jumpTime -= Time.deltaTime;
			if(jumpTime <= 0)
			{
				isJumping = false;
				canMove = true;
			}
		}
	}

	protected override bool PlayBossClip()
	{
		if(isRoaring)
		{
			PlayAnim("Roar");
		}
		else if(isSweeping)
		{
			PlayAnim("AttackSwipe");
		}
		else if(isBossIdle && m_BossIdleClip != string.Empty)
		{
			PlayAnim(m_BossIdleClip);
		}
		else
		{
			return false;
		}
		return true;
	}

	protected override bool BossHeld()
	{
		return isRoaring || isSweeping || isBossIdle;
	}
}
