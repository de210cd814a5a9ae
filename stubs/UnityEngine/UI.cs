// Stand-in for the Unity engine's UI (UnityEngine.UI): controls that hold their values and fire their events, with no drawing.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic { }
    public class Image : MaskableGraphic { }
    public class RawImage : MaskableGraphic { }
    public class Selectable : MonoBehaviour { }
    public class Button : Selectable { }
    public class Toggle : Selectable { }
    public class Slider : Selectable { }
    public class Scrollbar : Selectable { }
    public class Dropdown : Selectable { }
    public class InputField : Selectable { }
    public class ScrollRect : MonoBehaviour { }
    public class CanvasScaler : MonoBehaviour { }
    public class GridLayoutGroup : MonoBehaviour { }
    public class VerticalLayoutGroup : MonoBehaviour { }
    public class BaseMeshEffect : MonoBehaviour { }
    public class Shadow : BaseMeshEffect { }
    public class Outline : Shadow { }
}
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
    public sealed class CanvasGroup : Behaviour { }
    public static class RectTransformUtility { }
}
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
    public class PointerEventData { }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public class UnityEvent : UnityEventBase { }
    public abstract class UnityEvent<T0> : UnityEventBase { }
}
