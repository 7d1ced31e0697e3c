using System;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HButton : Button
    {
        public event Action OnClickButton;

        public override void OnPointerClick()
        {
            base.OnPointerClick();
            OnClickButton?.Invoke();
        }
    }
}
