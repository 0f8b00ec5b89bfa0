/*
 * Assigns the given camera as the canvas's world camera.
 */
using UnityEngine;

public static class CameraCanvasManager {

    public static void SetCameraCanvas(Canvas canvas, Camera camera)
    {
        canvas.worldCamera = camera;
    }
}
