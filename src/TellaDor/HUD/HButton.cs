using System;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>A button that tells its clicks as a plain event.</summary>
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
