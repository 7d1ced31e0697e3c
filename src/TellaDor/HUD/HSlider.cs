/*
 * Raises OnClick on each pointer press and OnChangeValue on each drag event, after the base Slider
 * handles it, even if the value stays unchanged.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HSlider : Slider
    {
        public event Action OnClick;
        public event Action OnChangeValue;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnClick?.Invoke();
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            OnChangeValue?.Invoke();
        }
    }
}
