// Stand-in for UnityEngine's Input (taps and keys queued by the host through StandIn.Engine).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static bool s_Held, s_Down, s_Up;
		static Vector3 s_MousePosition;
		static bool s_Touching;
		static Touch s_Touch;
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		internal static void BeginFrame() { s_Down = false; s_Up = false; s_KeysDown.Clear(); }
		internal static void ResetAll() { BeginFrame(); s_Held = false; s_Touching = false; s_MousePosition = new Vector3(0f, 0f, 0f); }
		internal static void PressKey(KeyCode k) { s_KeysDown.Add(k); }
		internal static void SetMouse(bool held, bool down, bool up, Vector2 pos)
		{
			s_Held = held; s_Down = down; s_Up = up;
			s_MousePosition = new Vector3(pos.x, pos.y, 0f);
		}
		internal static void SetTouch(bool touching, TouchPhase phase, Vector2 pos)
		{
			s_Touching = touching;
			Vector2 old = s_Touch.m_Position;
			s_Touch.m_Phase = phase;
			s_Touch.m_Position = pos;
			s_Touch.m_DeltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - old;
		}

		/// <summary>
		/// Only button 0 is tracked, so other buttons give false here, unlike Unity, which also
		/// reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static int touchCount { get { return s_Touching ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (!s_Touching || index != 0) throw new System.ArgumentException("Index out of bounds.");
			return s_Touch;
		}
		public static bool GetKey(KeyCode key) { return s_KeysDown.Contains(key); }
		/// <summary>
		/// True only in the frame the key was queued, like GetKeyDown, unlike Unity, where it stays
		/// true while the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		/// <summary>
		/// Always false in this stub, unlike Unity.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_Down; } }
	}

	public struct Touch
	{
		internal TouchPhase m_Phase;
		internal Vector2 m_Position;
		internal Vector2 m_DeltaPosition;
		public int fingerId { get { return 0; } }
		public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
		public Vector2 deltaPosition { get { return m_DeltaPosition; } set { m_DeltaPosition = value; } }
		public int tapCount { get { return 1; } }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1 = 324
	}
}
