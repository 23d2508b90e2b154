// Stand-in for Unity's UI, event system and events (not the real packages): Text, Image, Button, Toggle,
// Slider keep their state; a click reaches IPointerClickHandler; UnityEvent keeps the listeners set in a
// prefab (persistent, pointed at the copy when the prefab is instantiated) apart from those added at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> persistent = new List<Delegate>();
        [NonSerialized] protected List<Delegate> runtime = new List<Delegate>();

        protected void Add(Delegate call, bool isPersistent) => (isPersistent ? persistent : runtime).Add(call);
        protected IEnumerable<Delegate> Calls() => persistent.Concat(runtime).ToList();

        /// <summary>The copy a prefab's instance gets: its persistent calls aimed at the instance's own objects.</summary>
        internal UnityEventBase CopyFor(IDictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.runtime = new List<Delegate>();
            copy.persistent = persistent.Select(d => d.Target is Object o && map.TryGetValue(o, out var to)
                ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call, false);
        /// <summary>A call set in the editor, kept with the prefab (the stand-in's way to wire a scene).</summary>
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call, false);
        public void AddPersistentListener(UnityAction<T0> call) => Add(call, true);
        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only interactable is checked. Unity's Button also ignores the click when it is not
            // active and enabled, or when the click was not the left mouse button; this
            // PointerEventData has no button to check.
            if (interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, Unity's Toggle would also skip the click when it is inactive or
            // disabled, or when the click was not the left button; here only interactable counts.
            if (interactable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        [SerializeField] float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
