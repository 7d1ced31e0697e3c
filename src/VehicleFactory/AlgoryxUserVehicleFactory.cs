/*
 * Finds a user vehicle by id among those already in the scene rather than instantiating one. When
 * the vehicle is networked, it adds the authority behaviours; it then injects the vehicle's
 * dependencies through Zenject and passes it to the callback.
 */
using System;
using System.Linq;
using TellaDor.Vehicles;
using UnityEngine;
using Zenject;

namespace VehicleFactory
{
    public class AlgoryxUserVehicleFactory : IFactory<int, Action<IUserVehicle>, IUserVehicle>
    {
        [Inject] private DiContainer _container;

        public IUserVehicle Create(int id, Action<IUserVehicle> onCreated)
        {
            UserVehicle vehicle = UnityEngine.Object.FindObjectsOfType<UserVehicle>().FirstOrDefault(v => v.Id == id);
            // When no vehicle has the id, it logs and returns null, and onCreated is not called.
            if (vehicle == null)
            {
                Debug.LogError("AlgoryxUserVehicleFactory: no user vehicle with id " + id + " in the scene");
                return null;
            }
            if (vehicle.GetComponent<UnityEngine.Networking.NetworkIdentity>() != null)
            {
                NetAuthorityBehaviour.AddBehaviours(vehicle.gameObject);
            }
            _container.InjectGameObject(vehicle.gameObject);
            onCreated?.Invoke(vehicle);
            return vehicle;
        }
    }
}
