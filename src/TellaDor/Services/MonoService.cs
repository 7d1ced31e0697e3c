/*
 * Base MonoBehaviour for services: ServiceName defaults to the concrete class name, readiness is
 * set by subclasses, and CheckInstance lets a subclass detect a duplicate.
 */
using System.Linq;
using UnityEngine;

namespace TellaDor.Services
{
    public abstract class MonoService : MonoBehaviour, IService
    {
        public virtual string ServiceName
        {
            get { return GetType().Name; }
        }

        public bool IsServiceReady { get; protected set; }

        public abstract event ServiceReady OnServiceReady;
        public abstract event ServiceInitializationFailed OnServiceFailed;

        // True when another service of this type was in the scene first
        protected bool CheckInstance()
        {
            // If this object is inactive and no other service of its type is active, First finds
            // no match and throws InvalidOperationException.
            return FindObjectsOfType<MonoService>().First(service => service.GetType() == GetType()) != this;
        }
    }
}
