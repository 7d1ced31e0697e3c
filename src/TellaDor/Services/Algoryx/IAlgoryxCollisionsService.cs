/*
 * Contract for registering and removing dynamic AGX rigid bodies along with their MultiTag tags.
 */
namespace TellaDor.Services.Algoryx
{
    public interface IAlgoryxCollisionsService
    {
        void RegisterDynamicRigidBody(AGXUnity.RigidBody rigidBody, MultiTag tags);
        void DesregisterDynamicRigidBody(AGXUnity.RigidBody rigidBody);
    }
}
