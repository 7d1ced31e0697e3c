// AGXWheelSync imports this namespace of the vehicle's input; none of its types are used here.
namespace VehicleDynamics.Input
{
    internal static class NamespaceMarker
    {
    }
}
