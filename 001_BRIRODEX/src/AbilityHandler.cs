using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One button of the side-arm bar (SideArmManager hands it its side arm) or of the squad slots'
/// ability bars (MissionController.abilityHandlers; the slot's ability from
/// MissionController.abilities). Pressed, held and dragged, it shows the AbilityUseHandler's marker
/// under the finger; released over the ground, the power lands at the marker and a side arm spends
/// one use, an ability its turn (its cooldown). Heal side arms restore the squad's health, or the
/// tank's while the squad drives one; the others blast the enemies around the marker, and the
/// Astral Giant has the squad strike with it.
/// </summary>
public class AbilityHandler : MonoBehaviour
{
	private const float BlastRadius = 8f;
	private const float BlastDamage = 150f;

	private MissionItem m_Item;
	private AbilityItem m_Ability;
	private float m_fReadyTime;
	private bool m_bPressed;
	private AbilityUseHandler m_UseHandler;

	/// <summary>
	/// Called by SideArmManager whenever the bar is rebuilt.
	/// </summary>
	public void UpdateHandler(MissionItem item)
	{
		m_Item = item;
		UISprite icon = GetComponentInChildren<UISprite>();
		if (icon != null)
		{
			icon.spriteName = item.spriteName;
		}
		UILabel uses = GetComponentInChildren<UILabel>();
		if (uses != null)
		{
			uses.text = item.numUses.ToString();
		}
	}

	void OnPress(bool isPressed)
	{
		m_bPressed = isPressed && CanUse();
		if (isPressed || m_UseHandler == null || !m_UseHandler.isUsingAbility)
		{
			return;
		}
		m_UseHandler.isUsingAbility = false;
		RaycastHit hit;
		if (CanUse() && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000, m_UseHandler.myLayerMask.value))
		{
			Land(hit.point);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (!m_bPressed || (m_UseHandler != null && m_UseHandler.isUsingAbility))
		{
			return;
		}
		m_UseHandler = (AbilityUseHandler)FindObjectsOfType(typeof(AbilityUseHandler))[0];
		if (m_Item != null)
		{
			m_UseHandler.SetSize(m_Item.itemType == "Heal" ? 2 : 0, BlastRadius);
		}
		else
		{
			m_UseHandler.SetSize(0, m_Ability.radius);
		}
		m_UseHandler.isUsingAbility = true;
	}

	/// <summary>
	/// A side arm with uses left while someone stands, or a slot's ability whose member stands and
	/// whose turn has come.
	/// </summary>
	private bool CanUse()
	{
		CombatManager combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		if (m_Item != null)
		{
			return m_Item.numUses > 0 && combat.getNextPlayer() != null;
		}
		MissionController missionCon = GameObject.Find("MissionController").GetComponent<MissionController>();
		int slot = System.Array.IndexOf(missionCon.abilityHandlers, gameObject);
		if (slot < 0 || slot >= missionCon.abilities.Count || Time.time < m_fReadyTime)
		{
			return false;
		}
		m_Ability = missionCon.abilities[slot] as AbilityItem;
		foreach (GameObject player in combat.GetPlayerArray())
		{
			if (player != null && player.GetComponent<Player>().slotID == slot)
			{
				return m_Ability != null && !player.GetComponent<AstarAI>().GetDeathStatus();
			}
		}
		return false;
	}

	private void Land(Vector3 point)
	{
		CombatManager combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		GameObject tutorialObj = GameObject.FindGameObjectWithTag("Tutorial");
		TutorialManager tutorial = tutorialObj != null ? tutorialObj.GetComponent<TutorialManager>() : null;
		if (m_Item == null && m_Ability.itemName == "Black Hole" && tutorial != null && tutorial.CheckBlackHole())
		{
			return;
		}
		// The tutorial's use steps move on before the power lands, so a bunker it destroys finds
		// the step that waits for it.
		if (tutorial != null && tutorial.hasStarted)
		{
			TutorialStep.TutorialAction action = tutorial.GetCurrentStep().m_Action;
			if (m_Item != null && action == TutorialStep.TutorialAction.UseAbility3)
			{
				GameObject.Find("Portal Boss").GetComponent<PortalBoss>().SendBossBack();
			}
			if (m_Item == null ? action == TutorialStep.TutorialAction.UseAbility : (action == TutorialStep.TutorialAction.UseAbility2 || action == TutorialStep.TutorialAction.UseAbility3))
			{
				tutorial.NextPage();
			}
		}

		if (m_Item != null)
		{
			if (m_Item.itemType == "Heal")
			{
				Heal(combat);
			}
			else
			{
				SendAround(point, BlastRadius, "TakeGrenadeDamage", BlastDamage);
				if (m_Item.itemName == "Astral Giant")
				{
					combat.StartCoroutine(AstralAttack(combat.GetPlayerArray()));
				}
			}
			m_Item.numUses--;
			foreach (Object found in FindObjectsOfType(typeof(SideArmManager)))
			{
				((SideArmManager)found).UpdateSideArms();
			}
			return;
		}

		switch (m_Ability.itemName)
		{
			case "Black Hole":
				// Named as the enemies look the hole up when it has swallowed them.
				GameObject hole = (GameObject)Instantiate(Resources.Load("Abilities/" + m_Ability.prefabName), point, Quaternion.identity);
				hole.name = m_Ability.prefabName;
				SendAround(point, m_Ability.radius, "BlackHole", point);
				AchievementManager.Instance.ReportBlackHoleUnlock();
				break;
			case "Speed Boost":
				combat.SpeedBoost();
				break;
			case "Rally Cry":
				combat.AddArmor();
				break;
			case "Berserker":
				combat.MakeWeaponsAccurate();
				break;
			case "Royal Heal":
				Heal(combat);
				break;
			default:
				SendAround(point, m_Ability.radius, "TakeGrenadeDamage", (float)m_Ability.damage);
				break;
		}
		m_fReadyTime = Time.time + m_Ability.cooldown;
	}

	/// <summary>
	/// The squad strikes with the Astral Giant, rising if it was knocked down, and stands idle again
	/// once the attack has played.
	/// </summary>
	private IEnumerator AstralAttack(List<GameObject> squad)
	{
		foreach (GameObject player in squad)
		{
			player.GetComponent<AstarAI>().SetAstralAttack(true);
		}
		yield return null;
		foreach (GameObject player in squad)
		{
			while (player != null && player.GetComponent<AstarAI>().anim.IsPlaying("AstralAttack"))
			{
				yield return null;
			}
			if (player != null)
			{
				player.GetComponent<AstarAI>().SetAstralAttack(false);
			}
		}
	}

	private void Heal(CombatManager combat)
	{
		GameObject tank = combat.getCurrentTank();
		if (tank != null && tank.GetComponent<VehicleControl>().InVehicle())
		{
			tank.GetComponent<VehicleControl>().AddHealth(100, null);
			return;
		}
		foreach (GameObject player in combat.GetPlayerArray())
		{
			player.GetComponent<Player>().ResetHealth();
		}
	}

	/// <summary>
	/// Sends the message to every enemy and building within radius of the point.
	/// </summary>
	private void SendAround(Vector3 point, float radius, string message, object value)
	{
		foreach (Collider hit in Physics.OverlapSphere(point, radius))
		{
			EnemyInput enemy = hit.GetComponent<EnemyInput>();
			if (enemy != null && enemy.rootObject != null)
			{
				enemy.rootObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			}
			else if (hit.GetComponent<TowerObject>() != null)
			{
				hit.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
