using UnityEngine;
using System.Collections;

/// <summary>
/// A cutscene in the middle of a mission (e.g. when a prison falls): gameplay is frozen while the
/// sequence on this object plays, then handed back. additionalEvent is the timer objective's end
/// trigger, paused by the caller for the cutscene and resumed here.
/// </summary>
public class AutoPlaySequenceMid : MonoBehaviour
{
	public GameObject additionalEvent;

	private bool m_bPlaying;

	public void PlayTheSequence()
	{
		USSequencer sequence = GetComponentInChildren<USSequencer>();
		if (m_bPlaying || sequence == null)
		{
			return;
		}
		StartCoroutine(PlaySequence(sequence));
	}

	IEnumerator PlaySequence(USSequencer sequence)
	{
		m_bPlaying = true;
		CombatManager combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

		combat.ToggleEnemies(false);
		combat.CancelPathing();
		Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
		Camera.main.GetComponent<CameraFollow>().enabled = false;

		sequence.Play();
		yield return null;
		while (sequence.IsPlaying)
		{
			yield return null;
		}

		Camera.main.GetComponent<CameraFollow>().enabled = true;
		Camera.main.GetComponent<CameraFollow>().Reset();
		Camera.main.GetComponent<TerrainInput>().ToggleInput(true);
		combat.ToggleEnemies(true);

		if (additionalEvent != null)
		{
			additionalEvent.transform.parent.GetComponent<TimerObj>().pause = false;
		}
		m_bPlaying = false;
	}
}
