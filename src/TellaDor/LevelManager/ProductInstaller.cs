using Zenject;

namespace TellaDor.LevelManager
{
    /// <summary>The product's own bindings, run by JALTALORMonoInstaller after the framework's.</summary>
    public abstract class ProductInstaller : MonoInstaller
    {
    }
}
