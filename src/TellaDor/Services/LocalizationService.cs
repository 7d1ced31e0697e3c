/*
 * Looks the key up in the configuration and returns the key itself when GetValue gives null, so a
 * missing entry shows as its key.
 */
using TellaDor.Configuration;
using Zenject;

namespace TellaDor.Services
{
    public class LocalizationService : ILocalizationService
    {
        [Inject] private IConfiguration _configuration;

        public string Get(string key)
        {
            return _configuration.GetValue(key) ?? key;
        }
    }
}
