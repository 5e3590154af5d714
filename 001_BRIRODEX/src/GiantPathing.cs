using UnityEngine;

/// <summary>
/// Path follower of the frost giant: an EnemyPathing whose exposed idle between attacks is the
/// giant's own Idle clip.
/// </summary>
public class GiantPathing : EnemyPathing
{
	protected override void Start()
	{
		m_BossIdleClip = "Idle";
		base.Start();
	}
}
