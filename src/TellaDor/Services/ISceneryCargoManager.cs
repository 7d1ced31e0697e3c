namespace TellaDor.Services
{
    /// <summary>The scene's unload zones: tells when cargo is unloaded in one of them.</summary>
    public interface ISceneryCargoManager
    {
        event UnloadZoneContainer.CargoVariationInZone OnUnloaded;
    }
}
