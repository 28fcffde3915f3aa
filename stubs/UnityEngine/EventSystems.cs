// Stand-in for UnityEngine.EventSystems (the pointer handler interfaces and their event data).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class BaseEventData { }

	/// <summary>
	/// Carries only three of Unity's many pointer properties.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerPress { get; set; }
	}
}
