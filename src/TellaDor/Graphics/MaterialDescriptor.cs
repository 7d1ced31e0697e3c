/*
 * Holds a renderer, a palette of block colors and the index chosen from it.
 */
using UnityEngine;

namespace TellaDor.Graphics
{
    public class MaterialDescriptor : MonoBehaviour
    {
        public Renderer Renderer;
        public Color[] BlockColors = new Color[0];

        public int BlockColorElement { get; set; }
    }
}
