// Stand-in for the Unity engine's UI event system (namespace UnityEngine.EventSystems): EventSystem, event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>
        /// Read-only here; Unity's current also has a setter that moves the given system to the
        /// front of the list.
        /// </summary>
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() { systems.Remove(this); }

        // The stand-in has no screen layout for graphics to be hit in, so a raycast never hits anything.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }

    public class BaseEventData {
        /// <summary>
        /// The argument is dropped; Unity's BaseEventData keeps it for currentInputModule and
        /// selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}
