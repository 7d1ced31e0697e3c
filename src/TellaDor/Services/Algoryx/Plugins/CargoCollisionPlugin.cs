/*
 * Declares a class with no members, state or behaviour.
 */
namespace TellaDor.Services.Algoryx.Plugins
{
    public class CargoCollisionPlugin
    {
    }
}
