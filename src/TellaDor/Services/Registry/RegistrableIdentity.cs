using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Registry
{
    /// <summary>Who an object is: the GUID of its template, its instance id in the session, and the uses it is registered for.</summary>
    public class RegistrableIdentity : MonoBehaviour
    {
        private static int _lastInstanceID;

        public string Guid;
        public List<RegistryType> RegisteredTypes = new List<RegistryType>();

        public int InstanceID { get; set; } = ++_lastInstanceID; // unique in the session, as Unity's GetInstanceID

        public bool IsRegistredOnType(RegistryType type)
        {
            return RegisteredTypes.Contains(type);
        }
    }
}
