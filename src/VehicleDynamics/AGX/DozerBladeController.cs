/*
 * Blade variant of the dozer tool: it digs while moving forward with a terrain contact tagged
 * Bucket, and IsBladeDigging exposes that result publicly.
 */
namespace VehicleDynamics.AGX
{
    public class DozerBladeController : DozerToolController
    {
        protected override string ContactTag
        {
            get { return "Bucket"; }
        }

        public bool IsBladeDigging
        {
            get { return IsDigging; }
        }
    }
}
