// Stand-in for the uSequencer cutscene plugin (USSequencer, USEventBase, its attributes): plays its events over time on the frame loop.
using System;
using UnityEngine;

/// <summary>
/// A cutscene. Play runs it from its running time; each frame the time advances, the USEventBase components under it
/// fire at their FireTime and then process; at Duration it stops.
/// </summary>
public class USSequencer : MonoBehaviour
{
	public float Duration = 10f;
	private float m_RunningTime;
	private bool m_Playing;

	public bool IsPlaying
	{
		get { return m_Playing; }
	}

	public void Play()
	{
		if (m_RunningTime >= Duration)
		{
			Stop();
		}
		m_Playing = true;
		Advance(0f);
	}

	/// <summary>Stops, ends the fired events and rewinds to the start.</summary>
	public void Stop()
	{
		m_Playing = false;
		foreach (USEventBase e in GetComponentsInChildren<USEventBase>())
		{
			if (e.m_Fired)
			{
				e.m_Fired = false;
				e.StopEvent();
			}
		}
		m_RunningTime = 0f;
	}

	void Update()
	{
		if (m_Playing)
		{
			Advance(Time.deltaTime);
		}
	}

	private void Advance(float deltaTime)
	{
		m_RunningTime = Math.Min(m_RunningTime + deltaTime, Duration);
		foreach (USEventBase e in GetComponentsInChildren<USEventBase>())
		{
			if (m_RunningTime < e.FireTime)
			{
				continue;
			}
			if (!e.m_Fired)
			{
				e.m_Fired = true;
				e.FireEvent();
			}
			e.ProcessEvent(m_RunningTime - e.FireTime);
		}
		if (m_RunningTime >= Duration)
		{
			m_Playing = false;
		}
	}
}

/// <summary>An event of a cutscene, fired at FireTime on AffectedObject.</summary>
public abstract class USEventBase : MonoBehaviour
{
	public float FireTime;
	public GameObject m_AffectedObject;
	internal bool m_Fired;

	/// <summary>The object the event acts on (the event's own object when none is set).</summary>
	public GameObject AffectedObject
	{
		get { return m_AffectedObject != null ? m_AffectedObject : gameObject; }
		set { m_AffectedObject = value; }
	}

	public abstract void FireEvent();

	public abstract void ProcessEvent(float runningTime);

	public virtual void StopEvent()
	{
	}
}

/// <summary>The editor menu path of an event type.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
	public string EventPath;

	public USequencerEventAttribute(string eventPath)
	{
		EventPath = eventPath;
	}
}

/// <summary>The name shown for an event type.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class USequencerFriendlyNameAttribute : Attribute
{
	public string FriendlyName;

	public USequencerFriendlyNameAttribute(string friendlyName)
	{
		FriendlyName = friendlyName;
	}
}
