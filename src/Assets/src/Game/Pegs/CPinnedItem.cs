/*
 * Draggable item that remembers its position on awake. It returns there with a half-second linear
 * tween when a drag stops, or when it is unpinned outside a drag. A collector tracks it while it
 * is pinned, and starting a drag unpins it through that collector. Touches and returns are
 * reported to CItemsManager.
 */
using UnityEngine;

[ComponentDescription(Name = "Pinned Item")]
public class CPinnedItem : ComponentBase, IDragSource
{
	public string ItemUid = string.Empty;
	public bool IsBadItem;
	
	public EventPoint OnPinned = new EventPoint();
	public EventPoint OnUnpinned = new EventPoint();
	public EventPoint OnRejected = new EventPoint();
	public EventPoint OnReturnStart = new EventPoint();
	public EventPoint OnReturnEnd = new EventPoint();
	
	private CPegCollector m_hostCollector;
	private Vector3 m_storedPosition;
	private bool m_dragInProcess;
	
	/// <summary>
	/// An item flagged bad or lacking a uid counts as invalid.
	/// </summary>
	public bool IsInvalid { get { return IsBadItem || string.IsNullOrEmpty(ItemUid); } }
	
	
		//-------------------- IDragSource impl --------------------//
	IDragSource IDragSource.StartDrag()
	{
		// Set first so that an unpin during this drag does not tween the item back.
		m_dragInProcess = true;
		if(m_hostCollector != null)
		{
			m_hostCollector.NotifyItemUnpinned(this);
		}
		return this;
	}
	
	void IDragSource.DragPerformed(IDragDestination dst)
	{
		m_dragInProcess = false;
	}
	
	void IDragSource.DragStopped()
	{
		m_dragInProcess = false;
		MoveToStartPosition();
	}
	//--------------------   End impl   --------------------//
	
	private void Awake()
	{
		Utils.SetupDefaultCollider(gameObject);
		m_storedPosition = transform.position;
	}
	
	public void NotifyPinned(CPegCollector collector)
	{
		if(m_hostCollector != null)
		{
			// Pinning again without an unpin in between throws.
			throw new BrokenLogicException("Attempr to pin, but alrady pinned [{0}]", m_hostCollector);
		}
		
		m_hostCollector = collector;
		OnPinned.Raise(gameObject);
	}
	
	public void NotifyUnpinned()
	{
		OnUnpinned.Raise(gameObject);
		
		if(!m_dragInProcess)
		{
			MoveToStartPosition();
		}
		
		// Cleared last so the item can be pinned again.
		m_hostCollector = null;
	}
	
	public void Reject()
	{
		OnRejected.Raise(gameObject);
	}
		
	/// <summary>
	/// Called by iTween's oncomplete message when the return tween ends.
	/// </summary>
	private void TweenDone()
	{
		OnReturnEnd.Raise(gameObject);
	}
	
	private void MoveToStartPosition()
	{
		CItemsManager.ReturnItem ev = new CItemsManager.ReturnItem();
		ev.Item = gameObject;
		CItemsManager.ReturnItem.Call(ev);
		OnReturnStart.Raise(gameObject);
		iTween.MoveTo(gameObject, Utils.Hash(
			"position", m_storedPosition,
			"time", 0.5f,
			"easetype", "linear",
		    "oncompletetarget", gameObject,
		    "oncomplete", "TweenDone"
			));
	}
	
	private void Touched()
	{
		CItemsManager.ItemTouched ev = new CItemsManager.ItemTouched();
		ev.Item = gameObject;
		CItemsManager.ItemTouched.Call(ev);
	}
}
