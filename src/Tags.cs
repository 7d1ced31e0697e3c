/// <summary>
/// Tag values that MultiTag holds: AGXBucketProp and ReplayConnectedStatus.
/// </summary>
public enum Tags
{
    AGXBucketProp,
    ReplayConnectedStatus
}
