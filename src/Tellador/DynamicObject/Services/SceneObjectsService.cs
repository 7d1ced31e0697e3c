/*
 * A plain class with no members, so its instances hold no state of their own.
 */
namespace Tellador.DynamicObject.Services
{
    public class SceneObjectsService
    {
    }
}
