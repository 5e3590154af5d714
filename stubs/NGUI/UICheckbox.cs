// Stand-in for NGUI's UICheckbox (NGUI is not rebuilt here): a toggle holding its checked state.
using UnityEngine;

/// <summary>A checkbox.</summary>
public class UICheckbox : MonoBehaviour
{
	bool m_Checked;

	public bool isChecked
	{
		get { return m_Checked; }
		set { m_Checked = value; }
	}
}
