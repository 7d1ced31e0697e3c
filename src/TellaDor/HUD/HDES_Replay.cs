/*
 * Descriptor holding a replay panel's play and pause buttons, its slider and its replay time text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_Replay : MonoBehaviour, IHComponentDescriptor
    {
        public HButton playButton;
        public HButton pauseButton;
        public HSlider slider;
        public Text replayTime;
    }
}
