/*
 * Turns a collider object into a button that loads a scene by name or index when touched. It does
 * nothing if the button points at the current page, if the game is locked past the free levels, or
 * if the index exceeds the saved progress. Locked pages show a lock marker, created from the
 * PagesControl prefab when none is assigned. Inactive pages are drawn at half alpha with their
 * scene name cleared. While enabled, a GameUnlocked event marks the button active again and reruns
 * the lock check.
 */
using System;
using UnityEngine;

[Page.AcquireInputEvents]
public class PageSwitcher : MonoBehaviour
{
	public GameObject LockMarker;
	public string SceneName = string.Empty;
	public int SceneIndex = -1;

	public bool InteractWithMouse = true;
	
	private GEvents.ISubscriber m_eventSubscriber;
	
	private bool m_isActive = true;
	/// <summary>
	/// Set by DontUseLockMarker to keep the marker hidden whatever the lock state.
	/// </summary>
	private bool m_dontUseLockMarker;
	
	private void Awake()
	{
		if(LockMarker != null)
		{
			LockMarker.SetActive(false);
		}
		
		Utils.SetupDefaultCollider(gameObject);
		
			// removing default text
		exSpriteFont text = gameObject.GetComponentInChildren<exSpriteFont>();
		if(text != null)
		{
			text.text = string.Empty;
		}
	}
	
	private void OnEnable()
	{
		m_eventSubscriber = GEvents.I.Subscribe<GameInfo.GameUnlocked>((ev) =>
		{
			m_isActive = true;
			Start();
		});
	}
	
	private void OnDisable()
	{
		if(m_eventSubscriber != null)
		{
			m_eventSubscriber.Unsubscribe();
			m_eventSubscriber = null;
		}
	}
	
	public void DontUseLockMarker()
	{
		if(LockMarker != null)
		{
			// Set only when a marker exists, so the hidden-marker branch in CheckLockedState
			// always has a marker to switch off.
			m_dontUseLockMarker = true;
			LockMarker.SetActive(false);
		}
	}
	
	public bool IsLocked()
	{
			// first check if game is locked
		bool locked = !Singleton<GameInfo>.Instance.GameIsUnlocked;
		if(locked) 
		{
				// than check if game has free scenes at all, 
				// and if sceneindex of this page is in free scene list
			return (SceneIndex > Singleton<GameInfo>.Instance.FreeLevelsCount);
		}
		
		return false;
	}
	
	private GameObject GetLockMarker()
	{
		if(LockMarker == null && Singleton<PagesControl>.Exists)
		{
			// The new marker becomes a child just in front on z, with identity rotation and unit
			// scale.
			LockMarker = Instantiate(Singleton<PagesControl>.Instance.PageLockMarker) as GameObject;
			LockMarker.transform.parent = gameObject.transform;
			LockMarker.transform.localPosition = new Vector3(0, 0, -0.3f);
			LockMarker.transform.localRotation = Quaternion.identity;
			LockMarker.transform.localScale = Vector3.one;
		}
		
		return LockMarker;
	}
	
	private bool CheckLockedState()
	{
		bool locked = IsLocked();
		if(!m_dontUseLockMarker)
		{
			if(IsLocked())
			{
				GetLockMarker().SetActive(true);
			} 
			else if(LockMarker != null)
			{
				LockMarker.SetActive(false);
			}
		} 
		else
		{
			LockMarker.SetActive(false);
		}
		
		return locked;
	}
	
	private void Start()
	{
		// Index 0 and negative indices skip the progress comparison here.
		if(CheckLockedState() || (SceneIndex > 0 && SceneIndex > GameInfo.GetGameProgress()))
		{
			SetInactive();
		}
	}
	
	public void SetText(string text)
	{
		exSpriteFont textMesh = gameObject.GetComponentInChildren<exSpriteFont>();
		if(textMesh != null)
		{
			textMesh.text = text;
		} 
		else 
		{
			Debug.LogWarning("Attempt to set text on button object, but sprite font object isn't found");
			return;
		}
		
		// A one-character label keeps full width; longer labels are squeezed horizontally to 0.62
		// to fit.
		if(text.Length == 1) 
		{
			textMesh.scale = new Vector2(0.9f, 0.9f);
		}
		else
		{
			textMesh.scale = new Vector2(0.62f, 0.9f);
		}
	}

	public void SetCustomIcon(Material m, Texture texture)
	{
		// Builds a child plane sized to the texture's pixel width and height, slightly in front of
		// the button; with no material the renderer keeps its default.
		GameObject spriteObject = new GameObject("Icon", new Type[] { typeof(MeshRenderer), typeof(MeshFilter) });
		spriteObject.transform.parent = transform;
		spriteObject.transform.localPosition = new Vector3(0, 0, -0.05f);
		
		var meshFilter = spriteObject.GetComponent<MeshFilter>();
		meshFilter.mesh = GeomUtils.CreatePlaneMesh(texture.width, texture.height);
		
		var renderer = spriteObject.GetComponent<MeshRenderer>();
		if(m != null)
		{
			renderer.material = m;
			renderer.material.mainTexture = texture;

				// we must search fror exSpriteFont because we'll lose original color
				// if search for exSprite
			exSpriteFont baseSprite = gameObject.GetComponentInChildren<exSpriteFont>();;
			if(baseSprite != null)
			{
				// Tints the icon with the label's top colour so it matches the button.
				renderer.material.color = baseSprite.topColor;
			}
		}
	}
	
	public void ReplaceSprite(exAtlas atlas, int atlasIndex)
	{
		gameObject.SafeAccessComponent<exSprite>(sprite =>
		{
			sprite.SetSprite(atlas, atlasIndex);
			sprite.customSize = false;
		});
	}

	public void SetSceneName(string sceneName)
	{
		SceneName = sceneName;
	}
	
	public void SetSceneIndex(int sceneIndex)
	{
		SceneIndex = sceneIndex;
		// Clearing the name makes LoadLevel fall through to the index.
		SceneName = string.Empty;
		if(CheckLockedState() || SceneIndex > GameInfo.GetGameProgress())
		{
			SetInactive();
		}
	}
	
	public void SetInactive()
	{
		m_isActive = false;

		Func<Color, float, Color> changeAlpha = (c, a) => { return new Color(c.r, c.g, c.b, a); };
		
		// Leaves only SceneIndex for LoadLevel to use.
		SceneName = string.Empty;
		const float inactiveAlpha = 0.5f;
		exSprite[] sprites = GetComponentsInChildren<exSprite>();
		foreach(exSprite sprite in sprites)
		{
			sprite.color = changeAlpha(sprite.color, inactiveAlpha);
		}
		
		exSpriteFont[] texts = GetComponentsInChildren<exSpriteFont>();
		foreach(exSpriteFont text in texts)
		{
			text.topColor = changeAlpha(text.topColor, inactiveAlpha);
			text.botColor = changeAlpha(text.botColor, inactiveAlpha);
		}
	}
	
	public void LoadLevel()
	{
		// Lock state and progress are read at call time rather than taken from m_isActive.
		if(IsLocked() || SceneIndex > GameInfo.GetGameProgress()) return;
		
		// Lets other components on the object react before the scene switch.
		gameObject.SendMessage("OnSwitchLevel", SendMessageOptions.DontRequireReceiver);
		// A scene name takes priority over the index; with neither set, nothing is activated.
		if(!string.IsNullOrEmpty(SceneName))
		{
			Page.ActivateScene ev = new Page.ActivateScene();
			ev.SceneName = SceneName;
			Page.ActivateScene.Call(ev);
		}
		else if(SceneIndex >= 0)
		{
			Page.ActivateScene ev = new Page.ActivateScene();
			ev.SceneIndex = SceneIndex;
			Page.ActivateScene.Call(ev);
		}
	}

	private void ForceTouch(Action forceTouchMarker)
	{
		forceTouchMarker();
	}
	
	private void Touched()
	{
		if(!IsCurrentPage)
		{
			LoadLevel();
		}
	}
	
	public bool IsCurrentPage 
	{ 
		get 
		{ 
			var page = Page.I;
			// A negative page index falls back to the loaded level's build index.
			int sceneIndex = page.SceneIndex >= 0 ? page.SceneIndex : Application.loadedLevel; 
			return (sceneIndex == SceneIndex); 
		} 
	}
	
	private void BeforeMouseInteraction(Action<bool> interactCallback)
	{
		// Cancels DefaultMouseInteraction's hover enlargement on the current page or when
		// inactive.
		interactCallback(!IsCurrentPage && m_isActive);
	}
}
