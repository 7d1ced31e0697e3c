// ExcavatorDriveTrainWheels imports this namespace of the tracked-excavator tools; none of its types are used here.
namespace Tracked_Excavator.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
