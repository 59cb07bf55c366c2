using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen-space helpers for scaling objects to the screen.
/// </summary>
public static class PreviewScreenUtil
{
    /// <summary>
    /// The screen rectangle, in pixels, covered by the renderers of the object and its children,
    /// seen through the main camera. Empty when there is no renderer.
    /// </summary>
    public static Rect getObjectBounds(GameObject go)
    {
        List<Renderer> renderers = new List<Renderer>();
        go.transform.GetComponentsInChildrenPrefab(renderers);
        if (renderers.Count == 0)
        {
            return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        }

        Bounds first = renderers[0].bounds;
        Vector3 min = first.center;
        Vector3 max = first.center;
        for (int i = 0; i < renderers.Count; ++i)
        {
            Bounds b = renderers[i].bounds;
            min.x = Mathf.Min(min.x, b.center.x - b.extents.x);
            min.y = Mathf.Min(min.y, b.center.y - b.extents.y);
            max.x = Mathf.Max(max.x, b.center.x + b.extents.x);
            max.y = Mathf.Max(max.y, b.center.y + b.extents.y);
        }

        Vector3 screenMin = Camera.main.WorldToScreenPoint(min);
        Vector3 screenMax = Camera.main.WorldToScreenPoint(max);
        return new Rect(screenMin.x, screenMin.y, screenMax.x - screenMin.x, screenMax.y - screenMin.y);
    }
}
