/*
 * Extension methods on Transform: setters that change one or two parts of a local or world scale,
 * position or z rotation while keeping the rest, and recursive walks of the hierarchy. The walks
 * use childCount and GetChild directly. Each visits an object before its children, and finishes a
 * child's whole subtree before moving to the next sibling. The two sprite setters first gather
 * every SpriteRenderer with GetComponentsInChildrenPrefab, then change each one in turn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transform helpers. "Absolute" means world space; 2D setters keep z. The searches and the
/// setters on all children include inactive children, as template prefabs are stored inactive.
/// </summary>
public static class ExtensionsTransform
{
    /// <summary>
    /// All three axes get the same value, z included, unlike the 2D setter below; 2 gives (2, 2,
    /// 2).
    /// </summary>
    public static void SetLocalScale(this Transform t, float s)
    {
        t.localScale = new Vector3(s, s, s);
    }

    public static void SetLocalScale2D(this Transform t, Vector2 s)
    {
        t.localScale = new Vector3(s.x, s.y, t.localScale.z);
    }

    public static void SetLocalScaleX(this Transform t, float x)
    {
        // Vector3 is a struct, so localScale hands back a value that must be changed and assigned
        // back whole; t.localScale.x = x would not compile. The other single-axis setters follow
        // the same read, change, write pattern.
        Vector3 s = t.localScale;
        s.x = x;
        t.localScale = s;
    }

    public static void SetLocalScaleY(this Transform t, float y)
    {
        Vector3 s = t.localScale;
        s.y = y;
        t.localScale = s;
    }

    public static void SetLocalPosX(this Transform t, float x)
    {
        Vector3 p = t.localPosition;
        p.x = x;
        t.localPosition = p;
    }

    public static void SetLocalPos2D(this Transform t, Vector2 pos)
    {
        t.localPosition = new Vector3(pos.x, pos.y, t.localPosition.z);
    }

    public static void SetAbsolutePos2D(this Transform t, Vector2 pos)
    {
        // Keeps the world z, read from position rather than localPosition, so the object's depth
        // in world space stays as it was.
        t.position = new Vector3(pos.x, pos.y, t.position.z);
    }

    public static void SetAbsolutePosY(this Transform t, float y)
    {
        Vector3 p = t.position;
        p.y = y;
        t.position = p;
    }

    public static void SetLocalRotZ(this Transform t, float deg)
    {
        // The whole rotation is replaced, so any x or y rotation is lost rather than only z being
        // changed; SetAbsoluteRotZ does the same in world space.
        t.localRotation = Quaternion.Euler(0.0f, 0.0f, deg);
    }

    public static void SetAbsoluteRotZ(this Transform t, float deg)
    {
        t.rotation = Quaternion.Euler(0.0f, 0.0f, deg);
    }

    /// <summary>
    /// Depth-first search of the descendants; null when none has the name.
    /// </summary>
    public static Transform FindChildRecursive(this Transform t, string name)
    {
        // The root itself is never compared, only its descendants, and names must match exactly; a
        // leaf gives null at once. Example: with children A then B, where B is named n and A has a
        // grandchild named n, A's grandchild is returned.
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindChildRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The first T on this object or a descendant, depth-first.
    /// </summary>
    public static T GetComponentInChildrenPrefab<T>(this Transform t) where T : Component
    {
        // Unlike FindChildRecursive, the root is checked first, so a T on t itself wins over any
        // on its children.
        T c = t.GetComponent<T>();
        if (c != null)
        {
            return c;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            c = t.GetChild(i).GetComponentInChildrenPrefab<T>();
            if (c != null)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// Appends every T on this object and its descendants, depth-first.
    /// </summary>
    public static void GetComponentsInChildrenPrefab<T>(this Transform t, List<T> results) where T : Component
    {
        // Only the first T on each object is taken, as GetComponent returns one; results is never
        // cleared, so entries already in it stay ahead of the new ones.
        T c = t.GetComponent<T>();
        if (c != null)
        {
            results.Add(c);
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            t.GetChild(i).GetComponentsInChildrenPrefab(results);
        }
    }

    public static void SetLayerOnAllChildren(this Transform t, int layer)
    {
        // The root's own layer changes too, before any of its children.
        t.gameObject.layer = layer;
        for (int i = 0; i < t.childCount; ++i)
        {
            t.GetChild(i).SetLayerOnAllChildren(layer);
        }
    }

    public static void SetSortingLayerOnAllSpriteRenderers(this Transform t, string sortingLayer)
    {
        // A fresh list is made on each call; every renderer found, active or not, gets the sorting
        // layer name.
        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        t.GetComponentsInChildrenPrefab(renderers);
        for (int i = 0; i < renderers.Count; ++i)
        {
            renderers[i].sortingLayerName = sortingLayer;
        }
    }

    public static void SetMaterialOnAllSpriteRenderers(this Transform t, Material mat)
    {
        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        t.GetComponentsInChildrenPrefab(renderers);
        for (int i = 0; i < renderers.Count; ++i)
        {
            renderers[i].material = mat;
        }
    }
}
