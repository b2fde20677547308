/*
 * Drives a full-screen UISprite fade overlay plus an input blocker. The blocker is a large
 * BoxCollider under the main camera, created on first use and kept in MainCameraBlocker. FadeIn
 * turns on the overlay and the blocker and ramps the alpha up; FadeOut ramps it down and then
 * turns both off. Each step uses real-time deltas, goes to OnFade as a 0–1 value, and sets the
 * sprite alpha scaled to a peak of 0.75.
 */
using System;
using System.Collections;
using UnityEngine;

public class FadeUiHelper : MonoBehaviour
{
    public Action<float> OnFade;
    public GameObject MainCameraBlocker;

    private float m_initialAlpha = -1.0f;

    void Awake()
    {
        var fadeSprite = gameObject.GetComponent<UISprite>();
        m_initialAlpha = 0.75f;
        fadeSprite.alpha = 0.0f;
    }

    private GameObject GetMainCameraBlocker()
    {
        if (MainCameraBlocker == null)
        {
            // create mainCamera blocker...
            var mainCamera = Camera.main;
            if (MainCameraBlocker == null)
            {

                MainCameraBlocker = new GameObject("Input Blocker", new Type[] { typeof(BoxCollider) });
                MainCameraBlocker.transform.parent = mainCamera.gameObject.transform;
                MainCameraBlocker.transform.localRotation = Quaternion.identity;
                MainCameraBlocker.transform.localScale = Vector3.one;
                // Placed 0.02 units past the near clip plane, so while it is active it lies in
                // front of what the main camera shows and takes raycasts through it.
                MainCameraBlocker.transform.localPosition = new Vector3(0f, 0f, mainCamera.nearClipPlane + 0.02f);
                ((BoxCollider)MainCameraBlocker.collider).size = new Vector3(3000f, 3000f, 0.01f);
                MainCameraBlocker.SetActive(false);
            }
        }

        return MainCameraBlocker;
    }

    public void SetFadeInProgress(float a)
    {
        // Example: a = 0.5 with the 0.75 peak set in Awake gives a sprite alpha of 0.375.
        var alphaInProgress = Mathf.Lerp(0.0f, m_initialAlpha, a);
        gameObject.GetComponent<UISprite>().alpha = alphaInProgress;
    }

    public Coroutine FadeIn(float time)
    {
        gameObject.SetActive(true);
        return StartCoroutine(Fade_Routine(time, true));
    }

    public Coroutine FadeOut(float time)
    {
        return StartCoroutine(Fade_Routine(time, false));
    }

    private IEnumerator Fade_Routine(float time, bool isVisible)
    {
        var sprite = gameObject.GetComponent<UISprite>();
        if (isVisible)
        {
            sprite.alpha = 0.0f;
            gameObject.SetActive(true);
            GetMainCameraBlocker().SetActive(true);
        }

        yield return StartCoroutine(MotionHelper.ChangeLinear(0f, 1f, time, MotionHelper.GetRealtimeDelta(), a =>
        {
            // Fade-out reports 1 - a, going 1 to 0; fade-in flips this back to a, going 0 to 1.
            var fadeValue = 1.0f - a;
            if (isVisible)
                fadeValue = 1.0f - fadeValue;

            if (OnFade != null)
                OnFade(fadeValue);

            SetFadeInProgress(fadeValue);
        })) ;

        if (!isVisible)
        {
            sprite.alpha = 0.0f;
            gameObject.SetActive(false);
            GetMainCameraBlocker().SetActive(false);
        }
    }
}
