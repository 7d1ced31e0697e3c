/*
 * Holds brake level, parking-brake state and effectiveness as settable properties that the
 * drivetrain reads each frame.
 */
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.ComponentBasedModel.UserInterface;

public class XEBrakes : BaseVehicleComponent, IXEBrakes
{
    public float NormalizedBrake { get; set; }
    public bool ParkingBrake { get; set; }
    public float Effectiveness { get ; set; }
}
