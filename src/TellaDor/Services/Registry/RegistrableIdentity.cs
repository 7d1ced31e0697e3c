/*
 * Tags a scene object with a GUID and the registry types it is listed under.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Registry
{
    public class RegistrableIdentity : MonoBehaviour
    {
        private static int _lastInstanceID;

        public string Guid;
        public List<RegistryType> RegisteredTypes = new List<RegistryType>();

        /// <summary>
        /// The first instance gets 1 and the next gets 2; a value set later leaves the counter
        /// unchanged.
        /// </summary>
        public int InstanceID { get; set; } = ++_lastInstanceID; // unique in the session, as Unity's GetInstanceID

        public bool IsRegistredOnType(RegistryType type)
        {
            return RegisteredTypes.Contains(type);
        }
    }
}
