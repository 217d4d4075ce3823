using UnityEngine;
using UnityEngine.UI;

public static class RendererExtensions {
    private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera) {
        Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)

        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        int visibleCornersCount = 0;
        foreach (Vector3 corner in objectCorners) {
            Vector3 tempScreenSpaceCorner = camera.WorldToScreenPoint(corner); // World space is not  necessarily screen space (example: a world space point might appear offscreen: (-20, 130)).
            if (screenBounds.Contains(tempScreenSpaceCorner)) // If at least one corner is inside the screenBounds, then the object is visible
            {
                visibleCornersCount++;
            }
        }

        return visibleCornersCount;
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera) {
        return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera) {
        return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
    }
}
