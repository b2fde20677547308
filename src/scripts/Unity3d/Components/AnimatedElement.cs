/*
 * Cycles an object: after a random wait it becomes visible, plays the named sprite animation to
 * the end and, if HideElement is set, turns invisible again. Hiding only zeroes the sprite's
 * alpha, while disabling this component stops the loop and deactivates the object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Play sprite animation every random period.
/// </summary>
public class AnimatedElement : MonoBehaviour
{
	public GameObject AnimatedObject;
	public bool PlayOnStart = true;

	public bool HideElement = true;
	
	public float RandomPeriodMin = 3.0f;
	public float RandomPeriodMax = 8.0f;
	public string SpriteAnimationName = string.Empty;

	public bool m_isPlaying = false;

	void Hide(GameObject o)
	{
		ObjectUtils.SafeAccessComponent<exSprite>(o, (s) => { s.color = new Color(1, 1, 1, 0.0f); } );
	}

	void Show(GameObject o)
	{
		ObjectUtils.SafeAccessComponent<exSprite>(o, (s) => { s.color = Color.white; } );
	}

	void Awake()
	{
		// PlayOnStart only seeds m_isPlaying, which OnEnable reads. An element started through
		// StartCycles therefore resumes when it is enabled again.
		m_isPlaying = PlayOnStart;
	}
	
	void OnEnable()
	{
		if (AnimatedObject == null)
		{
			AnimatedObject = gameObject;
		}

		if (m_isPlaying)
		{
			StartCycles();
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
		if (HideElement && AnimatedObject != null)
		{
			AnimatedObject.SetActive(false);
		}
	}
	
	public void StartCycles()
	{
		m_isPlaying = true;
		AnimatedObject.SetActive(true);
		if (HideElement)
		{
			Hide(AnimatedObject);
		}

		StartCoroutine(Timer_Routine(AnimatedObject));
	}
	
	IEnumerator Timer_Routine(GameObject targetObject)
	{
		while(true)
		{
			// The wait is drawn fresh each round, for example between 3 and 8 seconds by default;
			// a zero or negative draw skips the wait.
			float waitPeriod = Random.Range(RandomPeriodMin, RandomPeriodMax);
			if (waitPeriod > 0)
			{
				yield return new WaitForSeconds(waitPeriod);
			}

			// A missing or inactive object skips that round, but the loop keeps going.
			if (targetObject != null && targetObject.activeSelf)
			{
				Show(targetObject);
				
				exSpriteAnimation spriteAnimation = targetObject.GetComponent<exSpriteAnimation>();
				
				if (spriteAnimation != null && !string.IsNullOrEmpty(SpriteAnimationName))
				{
					spriteAnimation.Play(SpriteAnimationName);
					while(spriteAnimation.IsPlaying(""))
					{
						yield return null;
					}
				}

				if (HideElement)
				{
					Hide(targetObject);
				}
			}
		}
	}
}
