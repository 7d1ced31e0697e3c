/*
 * An empty interface; implementing it requires no members.
 */
namespace TellaDor.HUD
{
    public interface IHComponentDescriptor
    {
    }
}
