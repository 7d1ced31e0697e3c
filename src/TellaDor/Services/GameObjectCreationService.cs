/*
 * Clones a template, lets the container fill [Inject] members on the copy's components, then
 * activates the copy. A copy of an inactive template therefore has its members set before OnEnable
 * runs.
 */
using UnityEngine;
using Zenject;

namespace TellaDor.Services
{
    public class GameObjectCreationService : IGameObjectCreationService
    {
        [Inject] private DiContainer _container;

        public GameObject Create(GameObject template)
        {
            GameObject copy = Object.Instantiate(template);
            _container.InjectGameObject(copy);
            copy.SetActive(true);
            return copy;
        }
    }
}
