namespace VehicleDynamics.AGX
{
    /// <summary>The dozer's blade; its contact with the terrain is tagged "Bucket".</summary>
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
