/*
 * Base HUD component whose hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

namespace TellaDor.HUD
{
    public abstract class AbstractHComponent : MonoBehaviour
    {
        /// <summary>
        /// Defaults to the runtime class name, so each subclass gets its own id unless it overrides
        /// this.
        /// </summary>
        public virtual string ComponentID => GetType().Name;

        public virtual void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
        }

        public virtual void ShowComponent(object screenData = null)
        {
        }
    }
}
