/*
 * Measures a vehicle from its box colliders on one layer. Every corner of each matching box is
 * brought into the vehicle's local space and enclosed in one bounding box. That box's center and
 * size then place front and back points along the local z axis. The measurement happens once, in
 * the constructor.
 */
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics
{
    public class VehicleSize
    {
        private readonly Transform _vehicle;

        public Vector3 LocalCenter { get; private set; }
        public Vector3 Size { get; private set; }

        public VehicleSize(VehicleBase vehicle, string layer)
        {
            _vehicle = vehicle.transform;
            // An unknown layer name gives -1, which no object has, so no box matches.
            int layerIndex = LayerMask.NameToLayer(layer);
            bool any = false;
            Bounds bounds = new Bounds();
            foreach (BoxCollider box in vehicle.GetComponentsInChildren<BoxCollider>())
            {
                if (box.gameObject.layer != layerIndex)
                {
                    continue;
                }
                for (int corner = 0; corner < 8; corner++)
                {
                    // The bits of the corner index pick the signs: bit 0 for x, bit 1 for y, bit 2
                    // for z. Corner 5 (binary 101) is (+half x, -half y, +half z).
                    Vector3 offset = Vector3.Scale(box.size * 0.5f, new Vector3(corner % 2 == 0 ? -1 : 1, corner / 2 % 2 == 0 ? -1 : 1, corner / 4 == 0 ? -1 : 1));
                    Vector3 local = _vehicle.InverseTransformPoint(box.transform.TransformPoint(box.center + offset));
                    if (!any)
                    {
                        // The first corner seeds the bounds so the default box at the origin is
                        // not enclosed. With no matching box, the center and size stay zero.
                        bounds = new Bounds(local, Vector3.zero);
                        any = true;
                    }
                    bounds.Encapsulate(local);
                }
            }
            LocalCenter = bounds.center;
            Size = bounds.size;
        }

        public Vector3 GetFrontPosition()
        {
            // Example: a z size of 8 and a center of (0, 1, 0.5) give a local front point of (0,
            // 1, 4.5), which is then turned into world space.
            return _vehicle.TransformPoint(LocalCenter + Vector3.forward * (Size.z * 0.5f));
        }

        public Vector3 GetBackPosition()
        {
            return _vehicle.TransformPoint(LocalCenter - Vector3.forward * (Size.z * 0.5f));
        }
    }
}
