/*
 * References for an unload zone whose highlight renderer SetHightlightMaterial tints, and which
 * records the highlight state.
 */
using UnityEngine;

public class DownloadCargoZoneDescriptor : MonoBehaviour
{
    public Collider DownloadZoneCollider;
    public Renderer HighlightRenderer;
    public Color HighlightColor = Color.green;
    public Color DefaultColor = Color.white;

    public bool IsHighlighted { get; private set; }

    public void SetHightlightMaterial(bool highlighted)
    {
        IsHighlighted = highlighted;
        // Without a renderer, the state is still recorded but nothing is tinted.
        if (HighlightRenderer != null)
        {
            HighlightRenderer.material.color = highlighted ? HighlightColor : DefaultColor;
        }
    }
}
