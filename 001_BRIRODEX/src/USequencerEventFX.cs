using UnityEngine;

/// <summary>
/// A uSequencer event that allows frost breath FX to play, and can be toggled off and on by a sequencer.
/// </summary>
[USequencerEvent("Animation/Play Frost Breath FX")]
[USequencerFriendlyName("Play Frost Breath FX (Legacy)")]

public class USFrostGiantBreathFXEvent : USEventBase
{
    /// <summary>
    /// Toggles the FX attached to this game object true and false.
    /// </summary>
	public bool enable;
	
    /// <summary>
    /// All work happens here once; ProcessEvent and StopEvent do nothing, so the breath stays as
    /// set until another event changes it.
    /// </summary>
    public override void FireEvent()
	{
		// Objects without an EnemyGiant component are skipped.
		if (AffectedObject.GetComponent<EnemyGiant>() != null)
			AffectedObject.GetComponent<EnemyGiant>().PlayBreath(enable);
	}
    public override void ProcessEvent(float deltaTime)
    {
    }
	
	public override void StopEvent()
	{
	}
}


/// <summary>
/// A uSequencer event that plays to the appropriate Portal Out Animation.
/// </summary>
[USequencerEvent("Animation/Play Portal Out Animation")]
[USequencerFriendlyName("Play Portal Out Animation (Legacy)")]

public class USPlayPortalOutAnimEvent : USEventBase
{
	public bool enable;

	public override void FireEvent()
	{
		// Only the children are activated when there are any; the object itself is activated only
		// when it has no children.
		if (AffectedObject.transform.childCount > 0)
		{
			foreach (Transform child in AffectedObject.transform)
			{
				child.gameObject.SetActive(true);
			}	
		}		
		else
		{
			AffectedObject.SetActive(true);
		}
		
		// Only Player- or Companions-tagged objects have their muzzle set inactive.
		if (AffectedObject.tag == "Player" || AffectedObject.tag == "Companions")
		{
			AffectedObject.GetComponent<Player>().SetMuzzleInactive();
		}
		
		// PortalOut plays only when an animation is assigned.
		if (AffectedObject.GetComponent<AstarAI>().anim != null)
		{
			AffectedObject.GetComponent<AstarAI>().anim.Play("PortalOut");			
		}
	}

	public override void ProcessEvent(float deltaTime)
	{
	}

	public override void StopEvent()
	{
	}
}

/// <summary>
/// A uSequencer event that toggles the enable property of attached AudioSource components.
/// </summary>
[USequencerEvent("Audio/Toggle Audio Source")]
[USequencerFriendlyName("Toggle Audio Source")]
public class ToggleAudioSource : USEventBase
{
    /// <summary>
    /// Enable or disable the AudioSource component attached to this gameObject.
    /// </summary>
    public bool enabled;


    public override void FireEvent()
    {
        AudioSource audioSource = AffectedObject.GetComponent<AudioSource>();
        audioSource.enabled = enabled;
    }

    public override void ProcessEvent(float deltaTime)
    {
    }
}
