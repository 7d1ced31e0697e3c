using UnityEngine;

namespace TellaDor.Graphics
{
    /// <summary>A renderer whose colour is chosen from its block colours.</summary>
    public class MaterialDescriptor : MonoBehaviour
    {
        public Renderer Renderer;
        public Color[] BlockColors = new Color[0];

        public int BlockColorElement { get; set; }
    }
}
