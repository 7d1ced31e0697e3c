/*
 * Two traction modes: TwoWD is 0 and FourWD is 1.
 */
namespace VehicleDynamics.ComponentBasedModel.UserInterface
{
    public enum TractionMode
    {
        TwoWD,
        FourWD
    }
}
