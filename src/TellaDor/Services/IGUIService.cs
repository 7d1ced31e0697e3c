namespace TellaDor.Services
{
    /// <summary>The seat's on-screen messages.</summary>
    public interface IGUIService
    {
        void ShowMessageInPopupForSeconds(string title, string text, float seconds);
    }
}
