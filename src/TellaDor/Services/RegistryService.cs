using System.Linq;
using TellaDor.Services.Registry;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>Finds the template (a prefab: an object of the scene, inactive ones included) registered under a GUID for a use.</summary>
    public class RegistryService : IRegistryService
    {
        public GameObject GetGameObjectByGUID(string guid, RegistryType type)
        {
            RegistrableIdentity identity = Resources.FindObjectsOfTypeAll<RegistrableIdentity>()
                .FirstOrDefault(candidate => candidate.Guid == guid && candidate.IsRegistredOnType(type));
            return identity != null ? identity.gameObject : null;
        }
    }
}
