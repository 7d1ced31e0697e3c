/*
 * Draws editor gizmos for a VehicleSize built when the vehicle is enabled: spheres at its front
 * and back points, and a box of its size.
 */
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics;

public class VehicleSizeTest : VehicleBehaviour
{
    VehicleSize vehicleSize;
    public string layer = "Default";
    public Color color = Color.blue;

    public override void OnEnableVehicle()
    {
        vehicleSize = new VehicleSize(vehicle, layer);
    }

    public void OnDrawGizmos()
    {
        if (vehicleSize == null)
        {
            return;
        }

        Gizmos.color = color;
        Gizmos.DrawSphere(vehicleSize.GetFrontPosition(), 0.2f);
        Gizmos.DrawSphere(vehicleSize.GetBackPosition(), 0.2f);

        Gizmos.matrix = vehicle.transform.localToWorldMatrix;
        Gizmos.DrawCube(vehicleSize.LocalCenter, vehicleSize.Size);

        // Restoring the identity matrix keeps later gizmo drawing out of the vehicle's space.
        Gizmos.matrix = Matrix4x4.identity;
    }
}
