namespace TellaDor.Services
{
    /// <summary>The texts shown to the user, by key, in the session's language.</summary>
    public interface ILocalizationService
    {
        string Get(string key);
    }
}
