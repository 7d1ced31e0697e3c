/*
 * Container and driver for a vehicle's components. At Start it gathers every BaseVehicleComponent
 * beneath it, inactive ones included, and injects itself into each. Only after all injections does
 * it call each Init, so any Init can rely on the resolved references. Update then forwards to
 * OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics.ComponentBasedModel
{
    public class ConfigurableVehicle : MonoBehaviour, IContainer
    {
        private BaseVehicleComponent[] _components;

        public VehicleBase VehicleBase
        {
            get { return GetComponentInChildren<VehicleBase>(true); }
        }

        /// <summary>
        /// Searches this object and its children, inactive ones included, and returns the first
        /// match.
        /// </summary>
        public T GetVehicleComponent<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        public T GetInteriorComponent<T>()
        {
            return GetVehicleComponent<T>();
        }

        private void Start()
        {
            // Collected only once, so components added later are not driven.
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
                // Destroyed or disabled components are skipped each frame.
                if (component != null && component.isActiveAndEnabled)
                {
                    component.OnUpdate();
                }
            }
        }
    }
}
