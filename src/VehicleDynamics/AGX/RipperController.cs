/*
 * Dozer tool controller for contacts tagged "Ripper"; its digging flag mirrors the base IsDigging.
 */
namespace VehicleDynamics.AGX
{
    public class RipperController : DozerToolController
    {
        protected override string ContactTag
        {
            get { return "Ripper"; }
        }

        public bool IsRipperDigging
        {
            get { return IsDigging; }
        }
    }
}
