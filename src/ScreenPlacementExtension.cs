/*
 * Moves a GameObject or Transform to one of nine screen anchors, optionally inset by a pixel
 * offset. Each public overload only fills in defaults (the main camera and a zero offset) and
 * hands off to DoScreenPlacement. That method turns the chosen screen pixel into a world point at
 * the target's depth in front of the camera and assigns it as the world position.
 */
using UnityEngine;

public static class ScreenPlacementExtension
{
    public static void ScreenPlacement(this GameObject target, ScreenPosition position)
    {
        // Camera.main is looked up on each call. If it is null, DoScreenPlacement throws a
        // NullReferenceException when it reads the camera's transform.
        DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position)
    {
        DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
    }
    
    public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
    }
    
    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
    }
    
    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
    }

    private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        // Stays zero if position matches none of the nine cases, which moves the target to the
        // world origin.
        Vector3 screenPoint = Vector3.zero;
        // Screen-space z must be the distance in front of the camera. For an unrotated camera at z
        // -10 and a target at z 0 this gives 10, so the resulting world z equals the target's own
        // z.
        float distanceFromCamera = -renderingCamera.transform.position.z + target.position.z;

        // Offsets always push inward from the named edge: x adds from the left and subtracts from
        // the right, and y subtracts from the top and adds from the bottom. For middle anchors, a
        // positive x moves right and a positive y moves down.
        switch(position)
        {
            case ScreenPosition.UpperLeft:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(0.0f + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.UpperMiddle:
                // Screen.width / 2 is integer division, so an odd width of 1081 gives 540.
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.UpperRight:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.Left:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(0.0f + pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.Middle:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.Right:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.LowerLeft:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(0.0f + pixelsFromEdge.x, 0.0f + pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.LowerMiddle:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, 0.0f + pixelsFromEdge.y, distanceFromCamera));
                break;
            case ScreenPosition.LowerRight:
                screenPoint = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, 0.0f + pixelsFromEdge.y, distanceFromCamera));
                break;
        }

        // The world position is set, so a parented target lands on the screen point regardless of
        // its parent's transform.
        target.transform.position = screenPoint;
    }
}
