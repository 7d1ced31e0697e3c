/*
 * Keeps one popup at a time: a new message replaces the previous one, and PopUp returns it only
 * until its time runs out.
 */
using TellaDor.HUD;
using UnityEngine;

namespace TellaDor.Services
{
    public class GUIService : IGUIService
    {
        private float _shownUntil;
        private PopUpData _popUp;

        public PopUpData PopUp
        {
            // For example, shown at Time.time 10 for 3 seconds, PopUp returns the popup until 13
            // and null from 13 on. Zero or negative seconds never show it.
            get { return Time.time < _shownUntil ? _popUp : null; }
        }

        public void ShowMessageInPopupForSeconds(string title, string text, float seconds)
        {
            _popUp = ScriptableObject.CreateInstance<PopUpData>();
            _popUp.title = title;
            _popUp.message = text;
            _shownUntil = Time.time + seconds;
        }
    }
}
