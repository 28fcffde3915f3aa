// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, TextAnchor) and Gizmos: nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	[Serializable]
	public sealed class GUIStyle
	{
		GUIStyleState m_Normal = new GUIStyleState();

		public GUIStyle() { }

		public GUIStyleState normal { get { return m_Normal; } set { m_Normal = value; } }
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public class GUI
	{
		/// <summary>
		/// Draws nothing; Unity's GUI.Label draws the text during OnGUI.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
