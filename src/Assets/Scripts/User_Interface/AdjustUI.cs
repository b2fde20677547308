using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class AdjustUI : MonoBehaviour {
	
	private float m_initialHeight;
	// Use this for initialization
	void Start () {
		UIRoot root = GetComponent<UIRoot>();
		m_initialHeight = root.manualHeight;
		// This runs once at Start, so a resolution change later on is not picked up.
		AdjustScreen();
	}
	
	private void AdjustScreen()
	{
		//разница в соотношении сторон. Целевое соотношение - 4:3(Galaxy Tab)
		float initialRatio = (float) GameInfo.DefaultScreenWidth/GameInfo.DefaultScreenHeight;
		// The virtual width, manualHeight × currentRatio, stays equal to the design width. For a
		// 4:3 design on a 16:9 screen, manualHeight = H × 1.333 / 1.778 = 0.75·H.
		float currentRatio = (float) Screen.width/(float) Screen.height;
		//корректируем размер экрана, чтобы сохранить положения объектов, привязанных к экрану
		//(если высота экрана меньше 1024, то часть объектов становятся недоступными для масштабирования)
		GetComponent<UIRoot>().manualHeight = Mathf.RoundToInt( GameInfo.DefaultScreenHeight*initialRatio/currentRatio );
	}
}
