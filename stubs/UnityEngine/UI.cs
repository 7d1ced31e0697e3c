// Stand-in for Unity's UI (UnityEngine.UI): the components the project uses, keeping what is set on them.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
