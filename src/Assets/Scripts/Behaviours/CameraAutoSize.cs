using UnityEngine;

public class CameraAutoSize : MonoBehaviour 
{
	public Camera GameCamera;
	public Vector2 TargetScreenSize = new Vector2(-1f, -1f);
	
	void Awake() 
	{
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
        float ar = (float)camera.pixelWidth / (float)camera.pixelHeight;
        float ar_target = TargetScreenSize.x / TargetScreenSize.y;

        if (ar > ar_target)
        {
            float off = ar_target / ar;
            camera.orthographicSize = (float)TargetScreenSize.y * off / 2;
        }
        else
            camera.orthographicSize = (float)TargetScreenSize.y / 2;
    }

    void SetupSize()
    {
        if (GameCamera == null)
            return;

        float ar = (float)GameCamera.pixelWidth / (float)GameCamera.pixelHeight;
        float ar_target = TargetScreenSize.x / TargetScreenSize.y;

        if (ar > ar_target)
        {
            float off = ar_target / ar;
            GameCamera.orthographicSize = (float)TargetScreenSize.y * off / 2;
        }
        else
            GameCamera.orthographicSize = (float)TargetScreenSize.y / 2;
    }

    void Update()
    {
        SetupSize();
    }
}
