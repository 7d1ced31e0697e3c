// BucketBase imports this namespace of the tractor scripts; none of its types are used here.
namespace Assets.Tractor.Scripts
{
    internal static class NamespaceMarker
    {
    }
}
