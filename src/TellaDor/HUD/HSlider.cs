using System;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>A slider that tells when the user presses it and when the user drags it to a new value (not when code sets it).</summary>
    public class HSlider : Slider
    {
        public event Action OnClick;
        public event Action OnChangeValue;

        public override void OnPointerDown()
        {
            base.OnPointerDown();
            OnClick?.Invoke();
        }

        public override void OnDrag(float dragged)
        {
            base.OnDrag(dragged);
            OnChangeValue?.Invoke();
        }
    }
}
