using UnityEngine;

/// <summary>
/// This script will resample the target rectangle of the screen and adjust the camera attached
/// to this game object so that it also shows only part of whichever rectangle it's set for.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    private Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 leftTop = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 rightDown = sourceCamera.WorldToScreenPoint(bottomRight.position);
            
            // Builds a normalized viewport rect with its origin at the bottom left, as screen
            // points are. Example: on a 1000x800 screen, topLeft at (100,500) and bottomRight at
            // (300,200) give (0.1, 0.25, 0.2, 0.375).
            Rect rect = new Rect(leftTop.x / Screen.width,
                                    rightDown.y / Screen.height,
                                    (rightDown.x - leftTop.x) / Screen.width,
                                    (leftTop.y - rightDown.y) / Screen.height);
            // Scales the ortho size by the fraction of screen height, so world units per pixel
            // match a full-screen camera of size fullSize.
            float screenHalfHeight = fullSize * rect.height;

            // Both values are assigned only when they change.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != screenHalfHeight) mCam.orthographicSize = screenHalfHeight;
        }
    }
}
