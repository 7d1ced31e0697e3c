/*
 * Reports whether an action's button went down this frame for Rewired player 0.
 */
using Rewired;

namespace TellaDor.Services
{
    public class InputService : IInputService
    {
        public bool GetButtonDown(int actionId)
        {
            return ReInput.players.GetPlayer(0).GetButtonDown(actionId);
        }
    }
}
