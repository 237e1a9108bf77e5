// Stand-in for UnityEngine.EventSystems: the UI behaviour base class, the pointer handler
// interfaces and PointerEventData. There is no event system; the host calls the handlers itself
// with a PointerEventData it makes.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    /// <summary>
    /// Made with the public constructor here (Unity's takes the EventSystem).
    /// </summary>
    public class PointerEventData
    {
        public PointerEventData()
        {
        }

        public Vector2 position { get; set; }

        public GameObject pointerDrag { get; set; }
    }
}
