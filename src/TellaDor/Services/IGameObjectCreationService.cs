/*
 * Contract for creating a GameObject from a template; GameObjectCreationService injects the copy.
 */
using UnityEngine;

namespace TellaDor.Services
{
    public interface IGameObjectCreationService
    {
        GameObject Create(GameObject template);
    }
}
