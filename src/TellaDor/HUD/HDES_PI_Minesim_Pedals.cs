/*
 * Descriptor that HScreen passes to a component on the same object, holding four pedal sliders and
 * three TextMeshPro percentage texts that are assigned in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_PI_Minesim_Pedals : MonoBehaviour, IHComponentDescriptor
    {
        public Slider manualRetarderSlider;
        public Slider brakeMecSlider;
        public Slider brakesSlider;
        public Slider gasSlider;
        public TextMeshProUGUI eBrakesPercentageText;
        public TextMeshProUGUI brakesPercentageText;
        public TextMeshProUGUI gasPercentageText;
    }
}
