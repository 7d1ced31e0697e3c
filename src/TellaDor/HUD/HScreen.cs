using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>A HUD screen: once the scene starts it initializes each of its components (on its children, active or not)
    /// with the descriptor beside it, then shows it.</summary>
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
