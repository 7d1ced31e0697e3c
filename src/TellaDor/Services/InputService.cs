using Rewired;

namespace TellaDor.Services
{
    /// <summary>The controls of the seat's operator, the first Rewired player.</summary>
    public class InputService : IInputService
    {
        public bool GetButtonDown(int actionId)
        {
            return ReInput.players.GetPlayer(0).GetButtonDown(actionId);
        }
    }
}
