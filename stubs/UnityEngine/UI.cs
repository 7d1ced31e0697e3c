// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the components the project uses,
// keeping what is set on them; the user's gestures (a click, pressing or dragging a slider) are what the host calls on them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>The pointer's event that the event system hands to the UI's handlers.</summary>
    public class PointerEventData { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void Invoke() { foreach (var listener in _listeners.ToArray()) listener(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>The user clicks the button.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
    }

    public class Slider : MonoBehaviour
    {
        private float _value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value { get { return _value; } set { _value = Mathf.Clamp(value, minValue, maxValue); } }
        public float normalizedValue { get { return Mathf.InverseLerp(minValue, maxValue, value); } set { this.value = Mathf.Lerp(minValue, maxValue, value); } }

        /// <summary>The user presses the slider.</summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }

        /// <summary>The user drags the slider's handle; the host sets the value the handle reaches, as the engine would.</summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }
}
