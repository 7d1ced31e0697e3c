namespace VehicleDynamics.AGX
{
    /// <summary>Events of the excavator's controller; ExcavatorDriveTrainWheels names it, and nothing raises one yet.</summary>
    public static class ExcavatorControllerEvents
    {
    }
}
