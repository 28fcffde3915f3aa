// Stand-in for UnityEngine's TouchScreenKeyboard (the host's typed text goes in and sets done).
namespace UnityEngine
{
	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Current;
		internal bool m_Done, m_Active = true;
		string m_Text;

		TouchScreenKeyboard(string text) { m_Text = text ?? ""; }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			s_Current = new TouchScreenKeyboard(text);
			System.Console.WriteLine("[keyboard] open");
			return s_Current;
		}
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public bool done { get { return m_Done; } }
		/// <summary>
		/// Always false; Unity reports true after the user cancels.
		/// </summary>
		public bool wasCanceled { get { return false; } }
		public bool active { get { return m_Active; } set { m_Active = value; } }
		/// <summary>
		/// Always true; Unity varies by platform.
		/// </summary>
		public static bool isSupported { get { return true; } }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
}
