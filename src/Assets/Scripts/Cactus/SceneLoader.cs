/*
 * Chooses and loads a scene by platform and screen aspect. Entries are filtered by ActivePlatform
 * and by aspect ratios within AspectRatioDiff. One match is loaded, no match falls back to
 * DefaultSceneName, and several matches only log an error. Before loading, the current level index
 * is stored in CrossPageData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SceneLoader : MonoBehaviour
{
	[Serializable]
	public class SceneEntry
	{
		public string SceneName;
		public SimplePlatform Platform;
		public List<float> AspectRatios = new List<float>();
	}

	/// <summary>
	/// Absolute has the same value as Any.
	/// </summary>
	public enum SimplePlatform
	{
		// ReSharper disable once InconsistentNaming
		Any, PC,	
		// ReSharper disable once InconsistentNaming
		iOS, Android, AllMobile, Absolute = Any	
	}

	public string DefaultSceneName = string.Empty;
	public bool ApplyAtStart = true;

	public List<SceneEntry> Scenes = new List<SceneEntry>();
	
	public float AspectRatioDiff = 0.025f;
	
	public static SimplePlatform ActivePlatform
	{
		get
		{
			return Singleton<GameInfo>.Instance.SimulatedPlatform.ForScreenPlacement;
		}
	}
	
	void Awake()
	{
		if (ApplyAtStart)
			Apply();			
	}
	
	public void Apply()
	{
		SimplePlatform platform = ActivePlatform;
		float screenAspect = (float)Screen.width / (float)Screen.height;

		var list = new List<SceneEntry> (Scenes);

		// The filters work on a copy, so Scenes is left unchanged, and entries for Any match every
		// platform.
		list.RemoveAll (entry => entry.Platform != SimplePlatform.Any && entry.Platform != platform);		
		// An entry with no aspect ratios matches any screen. For example, 1024x768 gives 1.333,
		// which a listed 1.33 accepts within 0.025.
		list.RemoveAll (entry => entry.AspectRatios.Count > 0 && !entry.AspectRatios.Exists (aspect => Mathf.Abs (aspect - screenAspect) <= AspectRatioDiff));

		string sceneName = string.Empty;				
		if(list.Count == 0)
		{
			sceneName = DefaultSceneName;			
		}
		else if(list.Count > 1)
		{
			Debug.LogError(Logs.Fmt("There is more than one scene that is satisfy current criteria: platform={0}, aspect={1}", platform, screenAspect));
		}
		else
		{
			sceneName = list[0].SceneName;			
		}

		if(!string.IsNullOrEmpty(sceneName))
		{
			CrossPageData.SetData("OverridePageIndex", Application.loadedLevel);
			Application.LoadLevel(sceneName);			
		}
	}
}
