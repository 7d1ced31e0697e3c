/*
 * Marker interface with no members.
 */
namespace TellaDor.Services.Interop
{
    public interface IInterOpResult
    {
    }
}
