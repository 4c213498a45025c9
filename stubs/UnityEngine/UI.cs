// Stand-in for the Unity engine's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): state holders, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners run in order; one that throws is logged (and kept in Engine.Exceptions) and the rest still run.
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        internal Delegate[] Listeners() { return calls.ToArray(); }

        // A copy for a cloned hierarchy: a listener on an object of that hierarchy is bound to its counterpart.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in calls)
            {
                // Listeners added with AddListener are copied and rebound here; Unity does not
                // carry such runtime listeners into a copy made by Instantiate.
                copy.calls.Add(d.Target is Object t && map.TryGetValue(t, out var m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in Listeners()) Engine.Guard(() => a());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Listeners()) Engine.Guard(() => a(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public class BaseEventData
    {
        public BaseEventData()
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition;

        public PointerEventData()
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerClick,
        Select
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        static readonly Font defaultFont = new Font("Arial");

        public string text = "";
        public Font font = defaultFont;
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string current = "";

        // Setting a new text shows it in textComponent and raises onValueChanged.
        public string text
        {
            get { return current; }
            set
            {
                if (current == (value ?? "")) return;
                current = value ?? "";
                if (textComponent != null) textComponent.text = current;
                onValueChanged.Invoke(current);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible,
            FixedRowCount
        }

        public Vector2 cellSize = new Vector2(100f, 100f), spacing;
        public Constraint constraint = Constraint.Flexible;
    }

    // Preferred sizes are the rect's sizeDelta.
    public static class LayoutUtility
    {
        /// <summary>
        /// Unity computes preferred sizes from the object's layout elements such as Text, Image and
        /// layout groups, not from sizeDelta.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) { return rect.sizeDelta.x; }

        public static float GetPreferredHeight(RectTransform rect) { return rect.sizeDelta.y; }
    }
}
