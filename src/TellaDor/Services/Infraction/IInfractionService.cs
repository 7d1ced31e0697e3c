/*
 * Combines IService and ISceneService for infraction services and adds no members.
 */
namespace TellaDor.Services.Infraction
{
    public interface IInfractionService : IService, ISceneService
    {
    }
}
