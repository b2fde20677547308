/*
 * Fades every object in ObjectsToHide to transparent, either over TimeToHide seconds by a
 * coroutine or at once. The start colours are captured so that only alpha changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HideObjectHelper : MonoBehaviour 
{
    public float TimeToHide = 0.5f;
    public List<GameObject> ObjectsToHide = new List<GameObject>();

    IEnumerator HideObjects_Routine()
    {
        float t = 0;
        // The colours are snapshotted before fading and matched to the objects by index. Alpha is
        // then set absolutely as 1 - t rather than scaled from each object's own alpha.
        var colors = ObjectsToHide.Map((o) => o.GetColor());
        do
		{
			// Yielding first means the first fade step lands on the next frame.
			yield return null;
			// t is the progress from 0 to 1. For example, with TimeToHide 0.5 and 0.02 s frames, t
			// grows by 0.04 per frame and finishes in about 25 frames.
			t += Time.deltaTime * (1 / TimeToHide);
			// Clamping makes the last step land exactly on alpha 0 and ends the loop.
			if( t >= 1f) t = 1f;
            
            ObjectsToHide.Foreachi((o, i) => o.SetColor(colors[i].SetAlpha(1 - t)));
		} while(t < 1.0f);
    }

    public void HideObjects()
    {
        // A zero or negative duration skips the coroutine and avoids dividing by zero in the rate.
        if (TimeToHide > 0f)
            StartCoroutine(HideObjects_Routine());
        else
            ObjectsToHide.ForEach(o => o.SetColor(Utils.Transparent));
    }
}
