using System;
using UnityEngine.UI;

namespace TellaDor.HUD
{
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
