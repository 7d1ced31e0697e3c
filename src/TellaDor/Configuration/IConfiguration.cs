/*
 * Contract for key lookups, typed conversion and settings objects built from configuration.
 */
namespace TellaDor.Configuration
{
    public interface IConfiguration
    {
        bool TryGetValue<T>(string key, out T value);
        string GetValue(string key);
        T GetSetting<T>() where T : new();
    }
}
