using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>What a popup screen shows.</summary>
    public class PopUpData : ScriptableObject
    {
        public string title;
        public string message;
    }
}
