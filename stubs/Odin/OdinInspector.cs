// Stand-in for Sirenix.OdinInspector: the inspector attributes src uses, empty (editor metadata only).
using System;

namespace Sirenix.OdinInspector
{
	public enum ButtonSizes { Small }

	public enum TitleAlignments { Left }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute
	{
		/// <summary>
		/// Arguments are dropped here, while Odin's attribute keeps them, such as the condition,
		/// for its inspector drawers.
		/// </summary>
		public ShowIfAttribute(string condition, bool animate = true) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class ButtonAttribute : Attribute
	{
		public ButtonAttribute(ButtonSizes size) { }
		public ButtonAttribute(string name) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class TitleAttribute : Attribute
	{
		public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class OnValueChangedAttribute : Attribute
	{
		public OnValueChangedAttribute(string action, bool includeChildren = false) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class EnumToggleButtonsAttribute : Attribute
	{
	}
}
