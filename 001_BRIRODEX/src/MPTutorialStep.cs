/*
 * Holds one tutorial step: optional popup text, the action that completes the step, an optional
 * pointer arrow with its position and direction, and panel placement. Every constructor sets
 * m_bButton only for the Next and Ok actions. Only the constructors that take arrowPos set
 * m_Arrow, and only the one taking panelPos moves the panel away from zero.
 */
using UnityEngine;

public class MPTutorialStep
{
    public enum TutorialAction
    {
        Next,
        OpenStore,
        WaitForFiveSeconds,
        BuySniperTower,
        Ok,
        TapScreen,
        PlaceSniperTower,
        UpgradeSniperTower,
        LoadSquadSelect,
        FinishSniperTower,
        OpenRaid,
        ConfirmRaid,
        LoadEditMode,
        OpenStore2,
        LoadResults,
        RaidResult,
        LoadRaid,
        BuyHarvester,
        InputUserName,
        SelectTM,
        UpgradeTM,
        ConfirmUpgradeTM
    }

    public enum ArrowDirection
    { 
        North,
        South,
        West,
        East
    }

    public MPTutorialStep(string popupText, TutorialAction action, bool isPanel = true)
    {
		m_PanelPos = Vector3.zero;
        usePanel = isPanel;
        // Next and Ok are the only actions that need a button press to continue.
        if (action == TutorialAction.Next || action == TutorialAction.Ok)
            m_bButton = true;

        m_PopupText = popupText;
        m_Action = action;
    }

    public MPTutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
    {
		m_PanelPos = Vector3.zero;
        usePanel = isPanel;
        if (action == TutorialAction.Next || action == TutorialAction.Ok)
            m_bButton = true;

        m_Arrow = true;
        m_ArrowDir = dir;

        m_PopupText = popupText;
        m_Action = action;
        m_ArrowPos = arrowPos;
    }

    /// <summary>
    /// Without popup text, m_PopupText is left null.
    /// </summary>
    public MPTutorialStep(TutorialAction action, bool isPanel = true)
    {
		m_PanelPos = Vector3.zero;
        usePanel = isPanel;
        if (action == TutorialAction.Next || action == TutorialAction.Ok)
            m_bButton = true;

        m_Action = action;
    }

    public MPTutorialStep(TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
    {
		m_PanelPos = Vector3.zero;
        usePanel = isPanel;
        if (action == TutorialAction.Next || action == TutorialAction.Ok)
            m_bButton = true;

        m_ArrowDir = dir;
        m_Arrow = true;
        m_ArrowPos = arrowPos;

        m_Action = action;
    }

    /// <summary>
    /// This is the only constructor that places the panel somewhere other than zero.
    /// </summary>
    public MPTutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, Vector3 panelPos, bool isPanel = true)
    {
        usePanel = isPanel;
        if (action == TutorialAction.Next || action == TutorialAction.Ok)
            m_bButton = true;

        m_PanelPos = panelPos;

        m_Arrow = true;
        m_ArrowDir = dir;

        m_PopupText = popupText;
        m_Action = action;
        m_ArrowPos = arrowPos;
    }

    public bool usePanel = true;
    /// <summary>
    /// No constructor sets this field or the pivot and attach fields below, so callers must set
    /// them directly after construction.
    /// </summary>
    public bool use3DArrow = false;
    public Vector3 m_PanelPos = Vector3.zero;
    public string m_PopupText;
    public ArrowDirection m_ArrowDir;
    public TutorialAction m_Action;
    /// <summary>
    /// True only for the Next and Ok actions, as decided in each constructor.
    /// </summary>
    public bool m_bButton;
    /// <summary>
    /// Set only by the constructors that take an arrow position and direction.
    /// </summary>
    public bool m_Arrow;
    public Vector3 m_ArrowPos;
	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	public string GameObjectToAttachName;
	public string GameObjectAttachName;
	public bool isGoingToAttach = false;
}
