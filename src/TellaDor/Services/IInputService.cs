/*
 * Asks whether the button for an action id went down; InputService reads this from Rewired player
 * 0.
 */
namespace TellaDor.Services
{
    public interface IInputService
    {
        bool GetButtonDown(int actionId);
    }
}
