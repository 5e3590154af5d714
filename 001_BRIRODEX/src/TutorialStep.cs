/*
 * Holds the data for one tutorial page: optional popup text, the action that ends the page, an
 * optional arrow with a position and direction, and an optional panel position. Each constructor
 * sets the button flag only for the Next and Ok actions, which are plain acknowledgements. Only
 * constructors that take an arrow position set m_Arrow. Fields that a constructor does not take
 * keep their defaults, so text-less steps have null text and most steps have a zero panel
 * position.
 */
using UnityEngine;

public class TutorialStep
{
	/// <summary>
	/// The event or input that completes the step; only Next and Ok cause a constructor to request
	/// a button.
	/// </summary>
	public enum TutorialAction
	{
		Next,
		Ok,
		HitLevelSelect,
		Arrow,
		KillEnemy,
		ThrowGrenade,
		UseAbility,
		SpotTimeGem,
		OpenWeapon,
		PickupItems,
		OpenStore,
		Mission2PreLoad,
		EquipShotGun,
		PromptShotGun,
		BuyShotGun,
		CloseStore,
		StartLevel,
		OpenObjectives,
		CloseObjectives,
		AddGrenade,
		PurchaseGrenade,
		WaitForFiveSeconds,
		BunkerSpotted,
		TapScreen,
		UseAbility2,
		DestroyBunker,
		PickUpGem,
		LoadingPreMission,
		HitPlay,
		OpenAbility,
		AbilityUpgrade,
		WeaponUpgrade,
		OpenPremission,
		LoadingSquad,
		AttackBoss,
		SpotBoss,
		UseAbility3,
		Buffer,
		WaitForLevelSelect,
		SelectBack,
		SelectChapter,
	}
	
	public enum ArrowDirection
	{
		North,
		South,
		West,
		East
	}

	/// <summary>
	/// Stays null for steps built through the constructors that take no text.
	/// </summary>
	public string m_PopupText = null;
	public bool usePanel = true;
	public ArrowDirection m_ArrowDir;
	public bool m_bButton = false;
	public TutorialAction m_Action = TutorialAction.Next;
	
	public bool m_Arrow = false;
	public Vector3 m_ArrowPos;
	/// <summary>
	/// Only the constructor that takes panelPos sets this to anything other than zero.
	/// </summary>
	public Vector3 m_PanelPos = Vector3.zero;

	public bool use3DArrow = false;

	public string GameObjectToAttachName;
	public string GameObjectAttachName;
	/// <summary>
	/// None of the constructors set these attach fields, so they stay null or false unless assigned
	/// directly.
	/// </summary>
	public bool isGoingToAttach;

	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

	public TutorialStep(string popupText, TutorialAction action, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if (action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_PopupText = popupText;
		m_Action = action;
	}

	public TutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if (action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_Arrow = true;
		m_ArrowDir = dir;
		m_PopupText = popupText;
		m_Action = action;
		m_ArrowPos = arrowPos;
	}

	/// <summary>
	/// A step with no popup text and no arrow, for example one that only waits for an action.
	/// </summary>
	public TutorialStep(TutorialAction action, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if (action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_Action = action;
	}
	
	public TutorialStep(TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if (action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_ArrowDir = dir;
		m_Arrow = true;
		m_ArrowPos = arrowPos;
		m_Action = action;
	}

	/// <summary>
	/// The only constructor that sets both an arrow and a custom panel position.
	/// </summary>
	public TutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, Vector3 panelPos, bool isPanel = true)
	{
		usePanel = isPanel;
		if (action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}

		m_PanelPos = panelPos;
		m_Arrow = true;
		m_ArrowDir = dir;
		m_PopupText = popupText;
		m_Action = action;
		m_ArrowPos = arrowPos;
	}
}
