/*
 * Slides an objective banner in from the left with a HOTween sequence, holds it, then fades all
 * its widgets over about a second and destroys it. Each Animate method first starts fading any
 * banner under the same parent that is flagged RevivePanel. AnimateInShowPostMission also keeps
 * the manager and asks it for the post-mission panel by three paths, with spawnedPostMission
 * limiting this banner to one request.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class PopoutUpdater : MonoBehaviour
{
	private bool fadingObjects;
	/// <summary>
	/// Current slide, hold and fade sequence; KillSequence stops it early.
	/// </summary>
	private Sequence m_sequence;
	private float timer;
	private float waitTime = 3f;
	/// <summary>
	/// Alpha lost per second, so 1 gives a one-second fade.
	/// </summary>
	private float fadeAmount = 1f;
	private ObjectivePopoutManager objPopout;
	private bool spawnedPostMission;

	public bool RevivePanel;

	public void AnimateIn()
	{
		// GetComponentsInChildren on the parent includes this banner itself.
		PopoutUpdater [] popouts = gameObject.transform.parent.GetComponentsInChildren<PopoutUpdater>();
		for(int i = 0; i < popouts.Length; i++)
		{
			if (popouts[i].RevivePanel)
				popouts[i].FadeObjects();
		}
		transform.localPosition = new Vector3(-1280f, transform.localPosition.y, transform.localPosition.z);
		m_sequence = new Sequence();
		m_sequence.autoKillOnComplete = true;
		// The tween is relative: starting at x = -1280 and adding (1280, 0, 0) over one second
		// ends at x = 0 with y and z unchanged.
		m_sequence.Append(HOTween.To(transform, 1f, "localPosition", new Vector3(1280f , 0f, 0f), true));
		m_sequence.AppendInterval(waitTime);
		m_sequence.AppendCallback(FadeObjects);
		m_sequence.Play();
	}

	public void AnimateInShowPostMission(ObjectivePopoutManager objPop)
	{
		// Set before the coroutine and sequence, which both read it: the coroutine waits 0.5 + 2 =
		// 2.5 s and the sequence ends after 1 + 0.5 + 1 = 2.5 s.
		waitTime = 0.5f;
		PopoutUpdater [] popouts = gameObject.transform.parent.GetComponentsInChildren<PopoutUpdater>();
		for(int i = 0; i < popouts.Length; i++)
		{
			if (popouts[i].RevivePanel)
				popouts[i].FadeObjects();
		}
		objPopout = objPop;
		transform.localPosition = new Vector3(-1280f, transform.localPosition.y, transform.localPosition.z);
		StartCoroutine(WaitAndShowPostMission());
		m_sequence = new Sequence(new SequenceParms().OnComplete(ShowPostMission));
		m_sequence.autoKillOnComplete = true;
		m_sequence.Append(HOTween.To(transform, 1f, "localPosition", new Vector3(1280f , 0f, 0f), true));
		m_sequence.AppendInterval(waitTime);
		m_sequence.AppendCallback(FadeObjects);
		m_sequence.AppendInterval(1f);
		m_sequence.Play();
	}

	IEnumerator WaitAndShowPostMission()
	{
		yield return new WaitForSeconds(waitTime + 2);
		if (!spawnedPostMission)
		{
			objPopout.SpawnPostMission();
			spawnedPostMission = true;
		}
	}

	public void AnimateInRevive()
	{
		PopoutUpdater [] popouts = gameObject.transform.parent.GetComponentsInChildren<PopoutUpdater>();
		for(int i = 0; i < popouts.Length; i++)
		{
			if (popouts[i].RevivePanel)
				popouts[i].FadeObjects();
		}
		// Set after the loop, so this banner is not faded by its own call unless it was already
		// flagged.
		RevivePanel = true;
		transform.localPosition = new Vector3(-1280f, transform.localPosition.y, transform.localPosition.z);
		m_sequence = new Sequence();
		m_sequence.autoKillOnComplete = true;
		m_sequence.Append(HOTween.To(transform, 1f, "localPosition", new Vector3(1280f , 0f, 0f), true));
		m_sequence.AppendInterval(waitTime);
		m_sequence.AppendCallback(FadeObjects);
		m_sequence.Play();
	}

	void Start ()
	{
	}

	private void ShowPostMission()
	{
		if (!spawnedPostMission)
		{
			objPopout.SpawnPostMission();
			spawnedPostMission = true;
		}
	}

	public void KillSequence()
	{
		m_sequence.Kill();
	}

	public void FadeObjects()
	{
		// Calling again restarts the fade from full alpha.
		fadingObjects = true;
		timer = 0f;
	}

	void Update ()
	{
		if (fadingObjects)
		{
			timer += Time.deltaTime;
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			foreach (UIWidget widget in widgets)
			{
				Color tempColor = widget.color;
				// Alpha is 1 - fadeAmount * timer and keeps falling below zero, as nothing clamps
				// it.
				widget.color = new Color(tempColor.r, tempColor.g, tempColor.b, 1 - fadeAmount*timer);

			}
			// When alpha reaches zero the manager, if one was given, is asked for the post-mission
			// panel and the banner is destroyed; both happen only while spawnedPostMission is
			// still false.
			if (1 - fadeAmount * timer <= 0f && !spawnedPostMission)
			{
				if (objPopout != null)
				{
					objPopout.SpawnPostMission();
				}
				spawnedPostMission = true;
				Destroy(gameObject);
			}
		}
	}
}
