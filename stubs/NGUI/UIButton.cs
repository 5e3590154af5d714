// Stand-in for NGUI's UIButtonColor and UIButton (NGUI is not rebuilt here): button components; the click itself reaches the game as OnClick from UICamera.
using UnityEngine;

/// <summary>Tints a widget when the button is hovered or pressed.</summary>
public class UIButtonColor : MonoBehaviour
{
}

/// <summary>A button.</summary>
public class UIButton : UIButtonColor
{
}
