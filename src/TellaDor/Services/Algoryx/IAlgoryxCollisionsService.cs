namespace TellaDor.Services.Algoryx
{
    /// <summary>The dynamic AGX bodies that the scene's collisions take into account, with their tags.</summary>
    public interface IAlgoryxCollisionsService
    {
        void RegisterDynamicRigidBody(AGXUnity.RigidBody rigidBody, MultiTag tags);
        void DesregisterDynamicRigidBody(AGXUnity.RigidBody rigidBody);
    }
}
