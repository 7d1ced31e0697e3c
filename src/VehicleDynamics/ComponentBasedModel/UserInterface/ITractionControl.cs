namespace VehicleDynamics.ComponentBasedModel.UserInterface
{
    public interface ITractionControl
    {
        void SetTractionMode(TractionMode mode);
    }
}
