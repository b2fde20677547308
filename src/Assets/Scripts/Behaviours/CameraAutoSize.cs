/*
 * Keeps a camera orthographic and sizes it every frame so that the whole TargetScreenSize area
 * fits the view. When the view is wider than the target's aspect ratio, the height is reduced
 * accordingly. A non-positive target falls back to GameInfo's default screen size.
 */
using UnityEngine;

public class CameraAutoSize : MonoBehaviour 
{
	public Camera GameCamera;
	public Vector2 TargetScreenSize = new Vector2(-1f, -1f);
	
	void Awake() 
	{
		// The fallback order is the explicitly assigned camera, then this object's camera, then
		// Camera.main.
		if(GameCamera == null)
			GameCamera = camera != null ? camera : Camera.main;

		if(GameCamera != null)
		{  
            if (TargetScreenSize.x <= 0f || TargetScreenSize.y <= 0f)
            {
                TargetScreenSize.x = GameInfo.DefaultScreenWidth;
                TargetScreenSize.y = GameInfo.DefaultScreenHeight;
            }

			GameCamera.isOrthoGraphic = true;
				
			SetupSize();
		}
	}

    public void SetupCamera(Camera camera)
    {
        // Same sizing rule as SetupSize, but applied to the passed camera instead of GameCamera.
        float ar = camera.pixelWidth / camera.pixelHeight;
        float ar_target = TargetScreenSize.x / TargetScreenSize.y;

        if (ar > ar_target)
        {
            float off = ar_target / ar;
            camera.orthographicSize = TargetScreenSize.y * off / 2;
        }
        else
            camera.orthographicSize = TargetScreenSize.y / 2;
    }

    void SetupSize()
    {
        if (GameCamera == null)
            return;

        float ar = GameCamera.pixelWidth / GameCamera.pixelHeight;
        float ar_target = TargetScreenSize.x / TargetScreenSize.y;

        // For example, with a 1024x768 target (aspect 1.333) on a 1600x900 view (aspect 1.778),
        // off is 0.75 and orthographicSize becomes 768*0.75/2 = 288. Otherwise the half-height is
        // 384.
        if (ar > ar_target)
        {
            float off = ar_target / ar;
            GameCamera.orthographicSize = TargetScreenSize.y * off / 2;
        }
        else
            GameCamera.orthographicSize = TargetScreenSize.y / 2;
    }

    void Update()
    {
        // Re-running every frame follows window or resolution changes.
        SetupSize();
    }
}
