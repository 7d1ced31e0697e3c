// Stand-in for Rewired (the input library): the project imports its namespace; none of its types are used yet.
namespace Rewired
{
    internal static class NamespaceMarker { }
}
