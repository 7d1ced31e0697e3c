using System.Collections.Generic;
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>The vehicle's container: hands itself to each of its components, initializes them, then updates them each frame.</summary>
    public class ConfigurableVehicle : MonoBehaviour, IContainer
    {
        private BaseVehicleComponent[] _components;

        public VehicleBase VehicleBase
        {
            get { return GetComponentInChildren<VehicleBase>(true); }
        }

        public T GetVehicleComponent<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        /// <summary>A part of the vehicle's inside (load, retarder, wheels ...), found as the components find each other.</summary>
        public T GetInteriorComponent<T>()
        {
            return GetVehicleComponent<T>();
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
