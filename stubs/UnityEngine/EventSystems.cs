// Stands in for Unity's UnityEngine.EventSystems (drag handler interfaces).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	/// <summary>
	/// Empty here; Unity's carries pointer position and delta.
	/// </summary>
	public class PointerEventData { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
