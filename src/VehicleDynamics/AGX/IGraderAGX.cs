namespace VehicleDynamics.AGX
{
    /// <summary>A motor grader's blade and frame.</summary>
    public interface IGraderAGX
    {
    }
}
