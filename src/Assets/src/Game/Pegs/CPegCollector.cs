/*
 * On awake, gathers the CItemsPeg children and registers itself as their parent. It then relays
 * pin results as events: each pin raises a good or bad event and an any-pinned event, then checks
 * whether every peg is filled. With UseAutoProgress set, it also moves the progress counter and
 * signals the teller icon.
 */
using System;
using System.Collections.Generic;

public class CPegCollector : ComponentBase
{
	public enum PegsState { AllFree, SomeFree, AllPinned, AllPinnedGood }

	public enum SinglePegState { Free, UsedGood, UsedBad }

	public bool UseAutoProgress;

	private List<CItemsPeg> m_pegs;

	public EventPoint OnBadPinned = new EventPoint();
	public EventPoint OnGoodPinned = new EventPoint();
	public EventPoint OnAnyPinned = new EventPoint();
	public EventPoint OnRejected = new EventPoint();
	public EventPoint OnBadUnpinned = new EventPoint();
	public EventPoint OnGoodUnpinned = new EventPoint();
	public EventPoint OnAllPinned = new EventPoint();
	public EventPoint OnAllPinnedGood = new EventPoint();

	
	private void Awake()
	{
		m_pegs = new List<CItemsPeg>();
		foreach(CItemsPeg peg in GetComponentsInChildren<CItemsPeg>())
		{
			peg.SetParentCollector(this);
			m_pegs.Add(peg);
		}
	}

	public PegsState GetPegsState()
	{
		bool allGood = true;
		int freePegsCount = 0;
		// Free pegs are counted and skipped, so allGood reflects only used pegs. Example: Free,
		// UsedGood, UsedBad gives SomeFree; UsedGood, UsedBad gives AllPinned; UsedGood, UsedGood
		// gives AllPinnedGood.
		foreach(CItemsPeg peg in m_pegs)
		{
			SinglePegState state = peg.GetState();
			if(state == SinglePegState.Free)
			{
				freePegsCount++;
				continue;
			}
			
			allGood &= (state == SinglePegState.UsedGood);
		}

		// With no pegs at all, the count stays zero and the result is AllPinnedGood.
		if(freePegsCount > 0)
		{
			return (freePegsCount == m_pegs.Count) ? PegsState.AllFree : PegsState.SomeFree;
		}
		
		return allGood ? PegsState.AllPinnedGood : PegsState.AllPinned;
	}
	
	
	public void NotifyItemUnpinned(CPinnedItem item)
	{
		// An item held by no peg of this collector throws.
		CItemsPeg itemPeg = m_pegs.Find(p => p.PinnedItem == item);
		if(itemPeg == null)
		{
			throw new Exception(string.Format(
				"Called IPinnedItemsHost.NotifyItemUnpinned with [{0}], but peg object isn't found", item
				));
		}
		
		itemPeg.RemoveItem();
	}

	public void RaiseGoodUnpinned()
	{
		// Only good removals decrement progress, just as only good pins add to it.
		if(UseAutoProgress)
		{
			ProgressTextHelper.ProgressRemove.Call();
		}
		
		OnGoodUnpinned.Raise(gameObject);
	}

	public void RaiseBadUnpinned()
	{
		OnBadUnpinned.Raise(gameObject);
	}

	public void RaiseGoodPinned()
	{
		if(UseAutoProgress)
		{
			TellerIcon.IconAction.Good();
			ProgressTextHelper.ProgressAdd.Call();
		}
		
		OnGoodPinned.Raise(gameObject);
		OnAnyPinned.Raise(gameObject);
		CheckStateAndRaise();
	}

	public void RaiseBadPinned()
	{
		if(UseAutoProgress)
		{
			TellerIcon.IconAction.Wrong();
		}
		
		OnBadPinned.Raise(gameObject);
		OnAnyPinned.Raise(gameObject);
		CheckStateAndRaise();
	}

	public void RaiseRejected()
	{
		OnRejected.Raise(gameObject);
	}
	
	/// <summary>
	/// AllFree and SomeFree raise nothing.
	/// </summary>
	private void CheckStateAndRaise()
	{
		switch(GetPegsState())
		{
		case PegsState.AllPinned:
			OnAllPinned.Raise(gameObject);
			break;
		case PegsState.AllPinnedGood:
			OnAllPinnedGood.Raise(gameObject);
			break;
		}
	}
}
