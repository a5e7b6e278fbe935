// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer event data and the handler interfaces that
// EngineHost's pointer events are sent through; also placeholders for UnityEngine.Networking and UnityEngine.Analytics,
// which the code names only in `using` lines.
namespace UnityEngine.EventSystems {
public abstract class UIBehaviour : MonoBehaviour { }
public class EventSystem : UIBehaviour { }
public class BaseEventData {
	/// <summary>
	/// This stub drops the event system passed in; Unity's BaseEventData keeps it for
	/// currentInputModule and selectedObject.
	/// </summary>
	public BaseEventData(EventSystem eventSystem = null) { }
	public virtual void Reset() { } // nothing is marked used here
}
public class PointerEventData : BaseEventData {
	public PointerEventData(EventSystem eventSystem = null) : base(eventSystem) { }
	public Vector2 position { get; set; }
	public Vector2 pressPosition { get; set; }
	public Vector2 delta { get; set; }
}
public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.Networking { internal static class Placeholder { } }
namespace UnityEngine.Analytics { internal static class Placeholder { } }
