/*
 * Collider-backed button that sends a Switch HelpEvent when touched; when disabled it ignores
 * touches and its sprite is tinted grey.
 */
using UnityEngine;

[Page.AcquireInputEvents]
public class HelpIcon : MonoBehaviour
{
	private bool m_isEnabled = true;
	
	public bool IsEnabled 
	{ 
		get { return m_isEnabled; }
		set 
		{ 
			m_isEnabled = value;
			gameObject.SafeAccessComponent<exSprite>((sprite) =>
			{
				sprite.color = m_isEnabled ? Color.white : new Color(0.6f, 0.6f, 0.6f, 0.95f);
			});
		} 
	}


	private void Awake()
	{
		Utils.SetupDefaultCollider(gameObject);
	}
	
	private void Touched()
	{
		if(m_isEnabled)
		{
			var ev = new HelpControl.HelpEvent();
			ev.Event = HelpControl.HelpEventType.Switch;
			HelpControl.HelpEvent.Call(ev);
		}
	}
}
