using UnityEngine;

/// <summary>A zone where a crane puts cargo down: its collider, and its highlight.</summary>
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
        if (HighlightRenderer != null)
        {
            HighlightRenderer.material.color = highlighted ? HighlightColor : DefaultColor;
        }
    }
}
