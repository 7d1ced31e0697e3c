// Stand-in for Odin Inspector (Sirenix): the editor attributes the project imports; they change nothing at run time.
namespace Sirenix.OdinInspector
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class ShowInInspectorAttribute : System.Attribute { }
}
