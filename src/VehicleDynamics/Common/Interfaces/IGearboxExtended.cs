namespace VehicleDynamics.Common.Interfaces
{
    public interface IGearboxExtended : IGearbox
    {
        int PreselectedGear { get; }
        float XEGear { get; }
        bool IsTemporalMode { get; }
        float AVGGear { get; }
        float RGearTimePerc { get; }
    }
}
