using UnityEngine;

/// <summary>
/// Path follower of the commander boss: an EnemyPathing whose exposed idle between attacks plays
/// the BossIdle clip. The commander portal drops it in with SetIsJumping.
/// </summary>
public class CommanderPathing : EnemyPathing
{
	protected override void Start()
	{
		m_BossIdleClip = "BossIdle";
		base.Start();
	}
}
