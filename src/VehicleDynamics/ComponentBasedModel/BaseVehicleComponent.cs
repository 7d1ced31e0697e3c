using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>A part of a vehicle, run by its container: InjectDependencies, then Init, then OnUpdate each frame.</summary>
    public abstract class BaseVehicleComponent : MonoBehaviour
    {
        public virtual void InjectDependencies(IContainer container)
        {
        }

        public virtual void Init()
        {
        }

        public virtual void OnUpdate()
        {
        }

        /// <summary>The part's session ends.</summary>
        public virtual void Shutdown()
        {
        }
    }
}
