/*
 * At Start, Load is fed by the first active VehicleCargoContainer beneath this object, whose
 * variation event passes the current amount. Every assignment raises OnLoadChanged, even when the
 * value is unchanged.
 */
using System;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>The vehicle's cargo: its capacity, and the load its cargo container reports.</summary>
    public class CargoManager : MonoBehaviour, ICargo
    {
        [SerializeField] private float payload;

        private float _load;

        public float Payload
        {
            get { return payload; }
        }

        public float Load
        {
            get { return _load; }
            set
            {
                _load = value;
                OnLoadChanged?.Invoke();
            }
        }

        public event Action OnLoadChanged;

        private void Start()
        {
            VehicleCargoContainer container = GetComponentInChildren<VehicleCargoContainer>();
            if (container != null)
            {
                container.OnCargoVariation += (previous, current, max) => Load = current;
            }
        }

        public float FillLevel()
        {
            // Example: a load of 5 with a payload of 10 gives 0.5, and a load of 15 gives 1. A
            // payload of 0 or less gives 0 instead of dividing.
            return payload > 0 ? Mathf.Clamp01(_load / payload) : 0;
        }
    }
}
