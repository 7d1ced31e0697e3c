/*
 * Descriptor that HScreen passes to a HUD component on the same object, exposing its heating
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_GP_HeatingSlider : MonoBehaviour, IHComponentDescriptor
    {
        public Slider heatingSlider;
    }
}
