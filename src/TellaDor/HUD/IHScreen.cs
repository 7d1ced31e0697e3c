/*
 * Marker interface for the screen passed to each HUD component; HScreen implements it.
 */
namespace TellaDor.HUD
{
    public interface IHScreen
    {
    }
}
