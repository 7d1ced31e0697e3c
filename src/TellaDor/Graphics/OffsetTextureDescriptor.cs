/*
 * Holds a renderer and the texture offset to apply to its material.
 */
using UnityEngine;

namespace TellaDor.Graphics
{
    public class OffsetTextureDescriptor : MonoBehaviour
    {
        public Renderer Renderer;
        public Vector2 Offset;
    }
}
