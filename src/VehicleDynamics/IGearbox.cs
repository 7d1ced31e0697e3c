/*
 * Gearbox contract: read the automatic gear position, and set hand brake parking by int.
 */
namespace VehicleDynamics
{
    public interface IGearbox
    {
        GearboxAutomaticGear GetAutomaticMode();
        void SetHandBrakeParking(int mode);
    }
}
