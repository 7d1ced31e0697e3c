using TellaDor.Configuration;
using Zenject;

namespace TellaDor.Services
{
    /// <summary>The texts from the settings file: a key's text, or the key itself where the file has none.</summary>
    public class LocalizationService : ILocalizationService
    {
        [Inject] private IConfiguration _configuration;

        public string Get(string key)
        {
            return _configuration.GetValue(key) ?? key;
        }
    }
}
