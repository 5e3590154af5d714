using UnityEngine;

/// <summary>
/// Rocket soldier: an Enemy whose weapon fires rockets (blast damage on the squad). It fires less
/// often than the rifle soldier and from farther away.
/// </summary>
public class EnemyRPG : Enemy
{
	void Start()
	{
		base.Start();
		m_fMinFireRate = 4.0f;
		m_fMaxFireRate = 6.0f;
		if(FiringDistance == Distance.Normal)
			FiringDistance = Distance.High;
	}
}
