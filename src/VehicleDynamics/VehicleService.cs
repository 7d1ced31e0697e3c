/*
 * Zenject calls Initialize, which asks the optional factory for vehicle id 0. The factory's
 * callback stores the vehicle, then notifies the queued subscribers, OnServiceReady, OnReady and
 * OnCompletedSpawn, in that order. Without a bound factory, no vehicle is created and the service
 * never reports ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDatabase;
using Zenject;

namespace VehicleDynamics
{
    /// <summary>Creates the main vehicle through the bound factory and tells the subscribers when it is ready.</summary>
    public class VehicleService : IVehicleService, IVehicleLightsController, IInitializable, IEnumerable<IUserVehicle>
    {
        private const int MainVehicleId = 0;

        [InjectOptional] private IFactory<int, Action<IUserVehicle>, IUserVehicle> _factory;

        private readonly List<Action> _readyCallbacks = new List<Action>();

        public IUserVehicle MainVehicle { get; private set; }
        public UserVehicleHelper RemoteStaticInfo { get; private set; }
        public IRemoteVehicleHelper RemoteMotorVehicle
        {
            // Searched in the scene on every access; null when no active MotorVehicle exists.
            get { return UnityEngine.Object.FindObjectOfType<MotorVehicle>(); }
        }
        public event Action OnCompletedSpawn;

        public string ServiceName
        {
            get { return "VehicleService"; }
        }

        public bool IsServiceReady
        {
            get { return MainVehicle != null; }
        }

        public event TellaDor.Services.ServiceReady OnServiceReady;
        public event TellaDor.Services.ServiceInitializationFailed OnServiceFailed;

        // The main vehicle's lights are ready with it
        public bool IsReady
        {
            get { return IsServiceReady; }
        }

        public event Action OnReady;

        public void Initialize()
        {
            if (_factory != null)
            {
                _factory.Create(MainVehicleId, OnVehicleCreated);
            }
        }

        /// <summary>
        /// Subscribers that arrive after the vehicle exists run at once; earlier ones wait in the
        /// queue.
        /// </summary>
        public void SubscribeVehicleReady(Action callback)
        {
            if (MainVehicle != null)
            {
                callback();
                return;
            }
            _readyCallbacks.Add(callback);
        }

        private void OnVehicleCreated(IUserVehicle vehicle)
        {
            MainVehicle = vehicle;
            // Looked up on the vehicle's own GameObject only, not on its children.
            RemoteStaticInfo = (vehicle as Component)?.GetComponent<UserVehicleHelper>();
            // A copy is iterated, so a callback that touches the list cannot break the loop.
            // MainVehicle is already set, so callbacks can read it.
            foreach (Action callback in _readyCallbacks.ToArray())
            {
                callback();
            }
            // Cleared so each queued callback runs only once.
            _readyCallbacks.Clear();
            OnServiceReady?.Invoke(this);
            OnReady?.Invoke();
            CompleteSpawn();
        }

        public void CompleteSpawn()
        {
            OnCompletedSpawn?.Invoke();
        }

        /// <summary>
        /// Yields the main vehicle alone, or nothing before it exists.
        /// </summary>
        public IEnumerator<IUserVehicle> GetEnumerator()
        {
            if (MainVehicle != null)
            {
                yield return MainVehicle;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
