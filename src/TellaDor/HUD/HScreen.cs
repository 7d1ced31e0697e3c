/*
 * On Start, initializes every HUD component under this object, inactive ones included, with the
 * descriptor on its own object (null if it has none), then shows it.
 */
using UnityEngine;

namespace TellaDor.HUD
{
    public class HScreen : MonoBehaviour, IHScreen
    {
        private void Start()
        {
            foreach (AbstractHComponent component in GetComponentsInChildren<AbstractHComponent>(true))
            {
                component.InitializeComponent(this, component.GetComponent<IHComponentDescriptor>());
                component.ShowComponent(null);
            }
        }
    }
}
