/*
 * Once flagged, destroys its own object and frees unused assets after the next scene loads.
 */
using UnityEngine;

public class LoadingUIManager : MonoBehaviour
{
	public bool m_bMarkForDeletion = false;

	void OnLevelWasLoaded(int level)
	{
		if(m_bMarkForDeletion == true)
		{
			GameObject.Destroy(gameObject);
			Resources.UnloadUnusedAssets();	
		}
	}
}
