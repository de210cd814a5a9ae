// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events, Canvas, CanvasGroup,
// RectTransformUtility): controls that hold their values and fire their events, with no drawing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }
    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_IsOn;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }
    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float m_Min, m_Max = 1f, m_Value;
        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }
        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_Min, m_Max);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : Events.UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        float m_Value;
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : Events.UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        int m_Value;
        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, options.Count - 1);
                if (options.Count == 0 || m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData(s));
        }
        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
    public class InputField : Selectable
    {
        public class OnChangeEvent : Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        string m_Text = "";
        public string text
        {
            get => m_Text;
            set { string v = value ?? ""; if (m_Text == v) return; m_Text = v; onValueChanged.Invoke(v); }
        }
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        /// <summary>
        /// Focus changes at once here, while Unity's ActivateInputField takes effect on a later
        /// update.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
    }
    public class ScrollRect : MonoBehaviour, EventSystems.IBeginDragHandler, EventSystems.IDragHandler, EventSystems.IEndDragHandler
    {
        public class ScrollRectEvent : Events.UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content;
        public Scrollbar verticalScrollbar { get; set; }
        /// <summary>
        /// The drag handlers do nothing, so content never moves, where Unity's ScrollRect moves its
        /// content with the drag.
        /// </summary>
        public virtual void OnBeginDrag(EventSystems.PointerEventData eventData) { }
        public virtual void OnDrag(EventSystems.PointerEventData eventData) { }
        public virtual void OnEndDrag(EventSystems.PointerEventData eventData) { }
    }
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }
    /// <summary>
    /// Cell size and spacing are only held, while Unity's grid positions the children with them.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
    public class VerticalLayoutGroup : MonoBehaviour { }
}
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        /// <summary>
        /// Nothing here reads this value, while Unity's Selectable also checks the canvas groups
        /// above a control before it counts as interactable.
        /// </summary>
        public bool interactable { get; set; } = true;
    }
    public static class RectTransformUtility
    {
        // A null camera is a screen-space overlay canvas: screen and world positions are the same.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }
        // The point is taken relative to the rectangle's position; the rectangle's rotation and scale are not applied.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null)
            {
                Vector3 rectScreen = cam.WorldToScreenPoint(rect.position);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rectScreen.z));
            }
            localPoint = new Vector2(world.x - rect.position.x, world.y - rect.position.y);
            // Always true here, while Unity returns false when the screen point's ray does not
            // meet the rectangle's plane.
            return true;
        }
    }
}
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public abstract class UnityEventBase { }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        // A copy is walked, so a listener may add or remove listeners while the event runs.
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}
