/*
 * Maps a key to text; LocalizationService falls back to the key itself.
 */
namespace TellaDor.Services
{
    public interface ILocalizationService
    {
        string Get(string key);
    }
}
