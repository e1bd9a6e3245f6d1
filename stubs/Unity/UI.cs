// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, Canvas): the UI components,
// UnityEvent and the drag handler, with the state the scripts read and write; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // On a root object: the screen (see RectTransform).
    public sealed class Canvas : Behaviour { }

    // Nothing is drawn, so alpha is not kept.
    public sealed class CanvasRenderer
    {
        public void SetAlpha(float alpha) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        [NonSerialized] CanvasRenderer renderer;

        public CanvasRenderer canvasRenderer { get { return renderer ?? (renderer = new CanvasRenderer()); } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        Image target;

        // By default the Image on the same object.
        public Image image
        {
            get { return target != null ? target : GetComponent<Image>(); }
            set { target = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    // Setting text does not raise the events; whoever types (the start) invokes them.
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    // Normalized positions come from the world rects of content and the ScrollRect's own rect:
    // 0 = content's left (bottom) edge on the view's, 1 = its right (top) edge on the view's. Setting one moves content and
    // raises onValueChanged.
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public float horizontalNormalizedPosition { get { return Get(0); } set { Set(0, value); } }
        public float verticalNormalizedPosition { get { return Get(1); } set { Set(1, value); } }
        public Vector2 normalizedPosition { get { return new Vector2(Get(0), Get(1)); } }

        static void Bounds(RectTransform t, int axis, out float min, out float size)
        {
            Vector3 p = t.position;
            Rect r = t.rect;
            min = axis == 0 ? p.x + r.xMin : p.y + r.yMin;
            size = axis == 0 ? r.width : r.height;
        }

        float Get(int axis)
        {
            if (content == null) return 0;
            Bounds((RectTransform)transform, axis, out float viewMin, out float viewSize);
            Bounds(content, axis, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            if (hidden <= 0) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / hidden;
        }

        void Set(int axis, float value)
        {
            if (content == null) return;
            Bounds((RectTransform)transform, axis, out float viewMin, out float viewSize);
            Bounds(content, axis, out float contentMin, out float contentSize);
            float move = viewMin - value * (contentSize - viewSize) - contentMin;
            content.position = content.position + (axis == 0 ? new Vector3(move, 0, 0) : new Vector3(0, move, 0));
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    // Places the active children one after another from the top-left corner inside the padding, each with its own rect size,
    // `spacing` apart (the engine's layout with the upper-left alignment and no child control or expansion).
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        internal abstract bool vertical { get; }

        internal Vector3 Place(RectTransform child, float z)
        {
            var parent = (RectTransform)child.parent;
            Rect area = parent.rect;
            float offset = 0;
            foreach (var sibling in parent.children)
            {
                if (sibling == child) break;
                if (!sibling.gameObject.activeSelf) continue;
                Rect r = ((RectTransform)sibling).rect;
                offset += (vertical ? r.height : r.width) + spacing;
            }
            Rect own = child.rect;
            float left = area.xMin + padding.left + (vertical ? 0 : offset);
            float top = area.yMax - padding.top - (vertical ? offset : 0);
            return new Vector3(left + child.pivot.x * own.width, top - (1 - child.pivot.y) * own.height, z);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool vertical { get { return false; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool vertical { get { return true; } }
    }

    // Sets the rect's height from its width (WidthControlsHeight) or its width from its height (HeightControlsWidth).
    public class AspectRatioFitter : MonoBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth }

        public AspectMode aspectMode;
        public float aspectRatio = 1;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
}
