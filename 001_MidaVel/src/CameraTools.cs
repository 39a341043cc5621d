/*
 * Conversions between the screen and the world through a camera.
 */
using UnityEngine;

public static class CameraTools
{
    /// <summary>
    /// The world point under a screen point, depth units in front of the camera.
    /// </summary>
    public static Vector3 GetWorldPosition(float depth, Vector2 screenPosition, Camera camera)
    {
        return camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
    }
}
