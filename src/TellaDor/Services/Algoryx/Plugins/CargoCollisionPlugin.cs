namespace TellaDor.Services.Algoryx.Plugins
{
    /// <summary>Part of the TellaDor framework that SimuMineProductInstaller binds; its work is not part of this program.</summary>
    public class CargoCollisionPlugin
    {
    }
}
