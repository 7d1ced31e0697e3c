namespace VehicleDynamics.AGX
{
    /// <summary>A tracked drive train: each track's gear input, and the operator's forward and sideways input.</summary>
    public interface ITracksAGX
    {
        float LeftTrackInput { get; }
        float RightTrackInput { get; }
        float NormalizedForwardsInput { get; set; }
        float NormalizedSidewaysInput { get; set; }
        void SetTracksDirectionAndClutch(float leftValue, float rightValue);
    }
}
