/*
 * Finds an object by GUID among RegistrableIdentity components registered on a given type.
 */
using System.Linq;
using TellaDor.Services.Registry;
using UnityEngine;

namespace TellaDor.Services
{
    public class RegistryService : IRegistryService
    {
        public GameObject GetGameObjectByGUID(string guid, RegistryType type)
        {
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets; the first
            // match wins, and no match gives null.
            RegistrableIdentity identity = Resources.FindObjectsOfTypeAll<RegistrableIdentity>()
                .FirstOrDefault(candidate => candidate.Guid == guid && candidate.IsRegistredOnType(type));
            return identity != null ? identity.gameObject : null;
        }
    }
}
