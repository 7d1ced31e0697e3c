using System.Collections.Generic;
using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>The vehicle's container: hands itself to each of its components, initializes them, then updates them each frame.</summary>
    public class ConfigurableVehicle : MonoBehaviour, IContainer
    {
        private BaseVehicleComponent[] _components;

        public T GetVehicleComponent<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        private void Start()
        {
            _components = GetComponentsInChildren<BaseVehicleComponent>(true);
            foreach (BaseVehicleComponent component in _components)
            {
                component.InjectDependencies(this);
            }
            foreach (BaseVehicleComponent component in _components)
            {
                component.Init();
            }
        }

        private void Update()
        {
            foreach (BaseVehicleComponent component in _components)
            {
                if (component != null && component.isActiveAndEnabled)
                {
                    component.OnUpdate();
                }
            }
        }
    }
}
