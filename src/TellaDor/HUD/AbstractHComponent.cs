using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>A piece of a HUD screen: the screen initializes it with its descriptor, then shows it.</summary>
    public abstract class AbstractHComponent : MonoBehaviour
    {
        public virtual string ComponentID => GetType().Name;

        public virtual void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
        }

        public virtual void ShowComponent(object screenData = null)
        {
        }
    }
}
