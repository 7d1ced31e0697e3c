/*
 * Finds a GameObject by its GUID string within a Registry.RegistryType category.
 */
using UnityEngine;

namespace TellaDor.Services
{
    public interface IRegistryService
    {
        GameObject GetGameObjectByGUID(string guid, Registry.RegistryType type);
    }
}
