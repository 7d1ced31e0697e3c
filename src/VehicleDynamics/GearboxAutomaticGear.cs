namespace VehicleDynamics
{
    /// <summary>The positions of an automatic gearbox lever.</summary>
    public enum GearboxAutomaticGear
    {
        P,
        R,
        N,
        D,
        D1,
        D2
    }
}
