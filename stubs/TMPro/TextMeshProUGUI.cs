// Stand-in for TextMesh Pro: a UI text that keeps what is set on it.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
