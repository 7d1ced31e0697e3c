/*
 * Lifecycle hooks for vehicle parts, each empty by default. ConfigurableVehicle calls
 * InjectDependencies, then Init, then OnUpdate every frame.
 */
using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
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

        public virtual void Shutdown()
        {
        }
    }
}
