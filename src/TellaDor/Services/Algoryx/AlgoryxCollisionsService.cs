/*
 * Maps each dynamic AGX rigid body to its tags. Registering a body again replaces its tags, and
 * deregistering an unknown body leaves the map unchanged.
 */
using System.Collections.Generic;

namespace TellaDor.Services.Algoryx
{
    public class AlgoryxCollisionsService : IAlgoryxCollisionsService
    {
        public Dictionary<AGXUnity.RigidBody, MultiTag> DynamicRigidBodies { get; } = new Dictionary<AGXUnity.RigidBody, MultiTag>();

        public void RegisterDynamicRigidBody(AGXUnity.RigidBody rigidBody, MultiTag tags)
        {
            DynamicRigidBodies[rigidBody] = tags;
        }

        public void DesregisterDynamicRigidBody(AGXUnity.RigidBody rigidBody)
        {
            DynamicRigidBodies.Remove(rigidBody);
        }
    }
}
