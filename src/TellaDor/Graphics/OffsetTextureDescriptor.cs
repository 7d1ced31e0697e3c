using UnityEngine;

namespace TellaDor.Graphics
{
    /// <summary>A renderer whose texture is shifted by an offset (a model's livery on a shared texture).</summary>
    public class OffsetTextureDescriptor : MonoBehaviour
    {
        public Renderer Renderer;
        public Vector2 Offset;
    }
}
