namespace VehicleDynamics.AGX
{
    /// <summary>The dozer's rippers; its contact with the terrain is tagged "Ripper".</summary>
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
