namespace TellaDor.Services.Interop
{
    /// <summary>The result of an operation with an outside program.</summary>
    public interface IInterOpResult
    {
    }
}
