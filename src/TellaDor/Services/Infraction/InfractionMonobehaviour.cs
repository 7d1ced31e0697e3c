/*
 * Base for scene infraction detectors. Subclasses implement Init and IsInfringing and call
 * FireInfractionEvent, which raises OnInfraction with the running count, the class name and
 * Time.time. Dispose marks the detector uninitialized and disables it but does not reset the
 * count.
 */
using System;
using UnityEngine;

namespace TellaDor.Services.Infraction
{
    public abstract class InfractionMonobehaviour : MonoBehaviour
    {
        protected bool _initialized;
        private int _count;

        public event Action<InfractionEventData> OnInfraction;

        public abstract void Init();

        public abstract bool IsInfringing();

        public virtual void Dispose()
        {
            _initialized = false;
            enabled = false;
        }

        protected void FireInfractionEvent()
        {
            _count++;
            OnInfraction?.Invoke(new InfractionEventData(default(InfractionId), default(Category), _count, GetType().Name, Time.time, 0));
        }
    }
}
