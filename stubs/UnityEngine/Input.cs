// Stand-in for Unity's UnityEngine.Input, KeyCode and TouchScreenKeyboard (the engine is not rebuilt here): the values are fed by the Host class; the Down/Up ones last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Mouse and key state is set from outside between frames. BeginFrame turns the held flags into
	/// Down/Up edges and moves queued keys into the frame's key-down list, and EndFrame clears
	/// those edges, so each press reads true for one frame only.
	/// </summary>
	public sealed class Input
	{
		internal static Vector3 s_MousePosition;
		internal static bool[] s_Held = new bool[3];
		static bool[] s_FrameHeld = new bool[3];
		static bool[] s_Down = new bool[3];
		static bool[] s_Up = new bool[3];
		internal static List<KeyCode> s_Queued = new List<KeyCode>();
		static List<KeyCode> s_KeysDown = new List<KeyCode>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < 3 && s_FrameHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < 3 && s_Down[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < 3 && s_Up[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				s_Down[i] = s_Held[i] && !s_FrameHeld[i];
				s_Up[i] = !s_Held[i] && s_FrameHeld[i];
				s_FrameHeld[i] = s_Held[i];
			}
			s_KeysDown.Clear();
			s_KeysDown.AddRange(s_Queued);
			s_Queued.Clear();
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++)
				s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
		}

		internal static void Reset()
		{
			s_MousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++)
				s_Held[i] = s_FrameHeld[i] = s_Down[i] = s_Up[i] = false;
			s_Queued.Clear();
			s_KeysDown.Clear();
		}
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}

	/// <summary>The on-screen keyboard: Open makes it active; Host.FinishKeyboard types the text and closes it.</summary>
	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Current;
		internal string m_Text;
		internal bool m_Active;
		internal bool m_Done;
		internal bool m_WasCanceled;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			s_Current = new TouchScreenKeyboard();
			s_Current.m_Text = text ?? "";
			s_Current.m_Active = true;
			return s_Current;
		}

		public bool active
		{
			get { return m_Active; }
			set { m_Active = value; }
		}

		public bool done { get { return m_Done; } }
		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
		public bool wasCanceled { get { return m_WasCanceled; } }
	}
}
