namespace VehicleDynamics.AGX
{
    public interface ISteer
    {
        float NormalizedSteer { get; set; }
    }
}
