/*
 * ScriptableObject holding a popup's title and message; GUIService creates these at runtime.
 */
using UnityEngine;

namespace TellaDor.HUD
{
    public class PopUpData : ScriptableObject
    {
        public string title;
        public string message;
    }
}
