/*
 * Contract for showing a titled message in a popup for a number of seconds.
 */
namespace TellaDor.Services
{
    public interface IGUIService
    {
        void ShowMessageInPopupForSeconds(string title, string text, float seconds);
    }
}
