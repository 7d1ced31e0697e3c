using System;
using UnityEngine;

namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// A detector of one infraction: Init once the main vehicle is there, then it watches the vehicle; each infraction it
    /// sees is told to whoever subscribes to OnInfraction, with its count so far.
    /// </summary>
    public abstract class InfractionMonobehaviour : MonoBehaviour
    {
        protected bool _initialized;
        private int _count;

        public event Action<InfractionEventData> OnInfraction;

        public abstract void Init();

        public abstract bool IsInfringing();

        /// <summary>The detector stops watching.</summary>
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
