// Stand-in for UnityEngine.UI (Graphic, Text, Image, Selectable, Button, InputField): state only, taps on Buttons come from the engine stand-in.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		internal Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		internal string m_Text = "";
		internal int m_FontSize = 14;
		internal TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}

	public class Image : MaskableGraphic
	{
		internal Sprite m_Sprite;
		internal float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : MonoBehaviour
	{
		internal bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>
		/// Ignores CanvasGroups; Unity also requires every enclosing group to allow interaction.
		/// </summary>
		public bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		internal string m_Text = "";
		internal OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		internal SubmitEvent m_OnEndEdit = new SubmitEvent();

		/// <summary>Setting from code does not raise onValueChanged here; the engine's typing raises it.</summary>
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
	}
}
