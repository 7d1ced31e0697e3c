/*
 * Raises OnClickButton after the base Button handles each pointer click, even a click the base
 * ignores.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HButton : Button
    {
        public event Action OnClickButton;

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            OnClickButton?.Invoke();
        }
    }
}
