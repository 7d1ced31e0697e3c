namespace VehicleDynamics.ComponentBasedModel.UserInterface
{
    /// <summary>Which wheels are driven: the rear pair (2WD) or all four (4WD).</summary>
    public enum TractionMode
    {
        TwoWD,
        FourWD
    }
}
