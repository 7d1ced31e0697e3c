namespace TellaDor.Services
{
    /// <summary>The operator's controls, by Rewired action id.</summary>
    public interface IInputService
    {
        bool GetButtonDown(int actionId);
    }
}
