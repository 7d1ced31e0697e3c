/*
 * Turns terrain particles that touch this object's collision shape into bucket fill. `Initialize`
 * records the native geometry id of the shape on the same object. `Initialize(BucketManager)` must
 * also run, to supply the manager and the 0.8 by 0.8 grid footprint. `CheckParticlesCollisions`
 * gets one particle–geometry contact per call and removes each matching particle from the
 * terrain's granular system. While the manager is not full, it also maps the contact point to one
 * of 3×3 cells through `GetCollisionGrid` and hands that cell to the manager.
 */
namespace AGXUnity.Collide
{
    using UnityEngine;

    using AGXUnity;
    using AGXUnity.Model;
    using AGXUnity.Utils;
    using AGXUnity.Collide;
    using agxCollide;
    using agx;
    using agxTerrain;
    using VehicleDynamics;

    public class BuckektArea : ScriptComponent
    {
        [SerializeField]
        private Transform visual = null;

        private BucketManager bucketManager;

        /// <summary>
        /// Identifies this shape's native geometry, so only contacts with this exact geometry are
        /// handled.
        /// </summary>
        private Uuid geometryUUID;

        private bool _initialized;

        /// <summary>
        /// Half width and half depth of the footprint in `visual`'s local space; both stay zero
        /// until `Initialize(BucketManager)` runs.
        /// </summary>
        private float halfScaleX;
        private float halfScaleZ;
        private float areaWidth;
        private float areaDepth;

        /// <summary>
        /// Number of lines on x Axis (horizontal, the depth is not considered) of our grid for the area of the bucket.
        /// </summary>
        private int numOfXGridX = 3;

        /// <summary>
        /// Number of lines on z Axis (vertical, the depth is not considered) of our grid for the area of the bucket.
        /// </summary>
        private int numOfXGridZ = 3;

        private int cellX;
        private int cellZ;

        protected override bool Initialize()
        {
            geometryUUID = GetComponent<Shape>().GetInitialized<Shape>().NativeGeometry.getUuid();

            return true;
        }

        public void Initialize(BucketManager bucketManager)
        {
            this.bucketManager = bucketManager;

            _initialized = true;
            halfScaleX = 0.4f;
            halfScaleZ = 0.4f;
            areaWidth = halfScaleX * 2f;
            areaDepth = halfScaleZ * 2f;
        }

        public void CheckParticlesCollisions(agxCollide.Space space, ParticleGeometryContactPtr contact)
        {
            // Both checks must pass; without a manager, a terrain or its native instance the call
            // does nothing.
            if (bucketManager?.terrain)
            {
                if (bucketManager?.terrain?.Native != null)
                {
                    GranularBodySystem granularBodySystem = bucketManager.terrain.Native.getSoilSimulationInterface().getGranularBodySystem();

                    if (contact != null && space.getGeometry(contact.getGeometry()).getUuid().EqualWith(geometryUUID))
                    {
                        ParticlePtr particle = granularBodySystem.getParticle(contact.getParticleId());

                        // `uint.MaxValue` is the marker written below, so a contact that was
                        // already handled only has its particle removed and adds nothing to the
                        // bucket.
                        if (contact.getParticleId() == uint.MaxValue)
                        {
                            granularBodySystem.removeParticle(particle);
                        }
                        else
                        {
                            contact.setParticleId(uint.MaxValue);
                        
                            // When the manager reports full, the particle is still removed but no
                            // cell is credited.
                            if (!bucketManager.IsFull())
                            {
                                // x is negated before the point is treated as a Unity world
                                // position and mapped to a cell.
                                GetCollisionGrid((float)-contact.point().x, (float)contact.point().y, (float)contact.point().z, out cellX, out cellZ);
                                RequestAddParticle(cellX, cellZ);
                            
                                granularBodySystem.removeParticle(particle);
                            }
                            else
                            {
                                granularBodySystem.removeParticle(particle);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Based on the x,y and z of contact coordinates, get the cell of the bucket area grid.
        /// </summary>
        private void GetCollisionGrid(float contactX, float contactY, float contactZ, out int cellX, out int cellZ)
        {
            // The point goes into `visual`'s local space and is shifted so the footprint spans 0
            // to 0.8 on each axis, with z flipped. For example, local x = 0.1 and z = -0.2 give
            // 0.5 and 0.6. With a cell size of 0.8 / 3 ≈ 0.267 this yields cellX = 1 and cellZ =
            // 2. Points outside the footprint are clamped to the edge cells 0 or 2.
            Vector3 vec = new Vector3(contactX, contactY, contactZ);

            Vector3 conInLocal = visual.InverseTransformPoint(vec);//(contactX,contactY,contactZ)

            float newconX= conInLocal.x + halfScaleX;
            float newconZ = -conInLocal.z + halfScaleZ;

            cellX = Mathf.Clamp((int)(newconX / (areaWidth / numOfXGridX)), 0, numOfXGridX - 1);
            cellZ = Mathf.Clamp((int)(newconZ / (areaDepth / numOfXGridZ)), 0, numOfXGridZ - 1);
        }

        public void RequestAddParticle(int cellX, int cellZ)
        {
            bucketManager.AddParticle(cellX, cellZ);
        }
    }
}
