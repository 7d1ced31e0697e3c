namespace TellaDor.Services
{
    /// <summary>The exercise context: variables shared by the program's parts.</summary>
    public interface IContextService
    {
        T GetVariableValue<T>(string name);
    }
}
