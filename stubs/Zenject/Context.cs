// Stand-in for Zenject's MonoInstaller and SceneContext: runs the installers, injects the scene, then Initialize and each frame Tick.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public enum BindTypes { Self, AllInterfaces, AllInterfacesAndSelf }

    /// <summary>Binds components of the scene in the scene's context (the first that runs over them), as BindType says.</summary>
    public class ZenjectBinding : MonoBehaviour
    {
        internal SceneContext context;

        public Component[] Components = new Component[0];
        public BindTypes BindType = BindTypes.Self;
    }

    public class SceneContext : MonoBehaviour
    {
        private static readonly HashSet<GameObject> sceneRoots = new HashSet<GameObject>();
        private List<ITickable> _tickables = new List<ITickable>();

        static SceneContext() { Host.Cleared += () => sceneRoots.Clear(); }

        /// <summary>The installers the scene lists for this context (Zenject's inspector list); unset, those on its GameObject.</summary>
        public List<MonoInstaller> Installers { get; set; }
        public DiContainer Container { get; private set; }
        public bool HasInstalled { get; private set; }

        /// <summary>Installs the bindings, injects every MonoBehaviour in the scene, then initializes (Zenject's Run).</summary>
        public void Run()
        {
            Container = new DiContainer();
            Container.Bind<SceneContext>().FromInstance(this);
            foreach (var installer in Installers ?? GetComponents<MonoInstaller>().ToList())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var binding in Resources.FindObjectsOfTypeAll<ZenjectBinding>().Where(b => b.context == null))
                foreach (var component in binding.Components)
                {
                    var contracts = binding.BindType == BindTypes.Self ? new System.Type[0] : component.GetType().GetInterfaces();
                    if (binding.BindType != BindTypes.AllInterfaces) contracts = contracts.Append(component.GetType()).ToArray();
                    Container.Bind(contracts).FromInstance(component);
                    binding.context = this;
                }
            HasInstalled = true;
            // A scene's objects belong to the context that ran over them first (the scene they were loaded with)
            foreach (var root in Host.Scene.Where(g => g.transform.parent == null && sceneRoots.Add(g)).ToList()) Container.InjectGameObject(root);
            foreach (var initializable in Container.ResolveAll<IInitializable>()) initializable.Initialize();
            _tickables = Container.ResolveAll<ITickable>();
        }

        private void Update()
        {
            foreach (var tickable in _tickables) tickable.Tick();
        }
    }
}
