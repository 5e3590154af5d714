/*
 * Once EnableAnimFinish starts the coroutine, the object follows objToTrack each frame while
 * m_Animation plays; afterwards it stops the particle system and animation if one is set, or else
 * deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class HideOnAnimFinish : MonoBehaviour {
    public Animation m_Animation;
    public ParticleSystem m_ParticleSystem;
    public GameObject objToTrack;

    public void EnableAnimFinish()
    {
        StartCoroutine(CheckIfAlive());
    }

    IEnumerator CheckIfAlive()
    {
        while (m_Animation.isPlaying)
        {
            if (objToTrack != null)
            {
                this.gameObject.transform.position = objToTrack.transform.position;
            }
            // Waits one frame between checks.
            yield return null;

        }
        StopAllCoroutines();
        if (m_ParticleSystem != null)
        {
            m_ParticleSystem.Stop();
            m_Animation.Stop();

        }
        else
        {
            this.gameObject.SetActive(false);
        }

    }


}
