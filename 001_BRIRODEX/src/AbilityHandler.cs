using UnityEngine;

/// <summary>
/// One button of the side-arm bar: shows the side arm's icon and uses left, and a tap uses one.
/// Heal side arms restore the squad's health; the others blast the enemies around the squad leader.
/// </summary>
public class AbilityHandler : MonoBehaviour
{
	private const float BlastRadius = 8f;
	private const float BlastDamage = 150f;

	private MissionItem m_Item;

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

	void OnClick()
	{
		if (m_Item == null || m_Item.numUses <= 0)
		{
			return;
		}
		GameObject combatObj = GameObject.Find("Combat Manager");
		CombatManager combat = combatObj.GetComponent<CombatManager>();
		GameObject leader = combat.getNextPlayer();
		if (combat.m_bPaused || leader == null)
		{
			return;
		}

		if (m_Item.itemType == "Heal")
		{
			foreach (GameObject player in combat.GetPlayerArray())
			{
				player.GetComponent<Player>().ResetHealth();
			}
		}
		else
		{
			foreach (Collider hit in Physics.OverlapSphere(leader.transform.position, BlastRadius))
			{
				EnemyInput enemy = hit.GetComponent<EnemyInput>();
				if (enemy != null && enemy.rootObject != null)
				{
					enemy.rootObject.SendMessage("TakeGrenadeDamage", BlastDamage, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		m_Item.numUses--;
		foreach (Object found in FindObjectsOfType(typeof(SideArmManager)))
		{
			((SideArmManager)found).UpdateSideArms();
		}
	}
}
