/*
 * Exposes OnUnloaded, typed by UnloadZoneContainer's CargoVariationInZone delegate.
 */
namespace TellaDor.Services
{
    public interface ISceneryCargoManager
    {
        event UnloadZoneContainer.CargoVariationInZone OnUnloaded;
    }
}
