/*
 * Base for an installer that JALTALORMonoInstaller finds on its own object and runs after its own
 * bindings.
 */
using Zenject;

namespace TellaDor.LevelManager
{
    public abstract class ProductInstaller : MonoInstaller
    {
    }
}
