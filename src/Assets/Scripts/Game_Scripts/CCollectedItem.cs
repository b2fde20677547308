/*
 * Makes an object a drag source that can be dropped onto a CItemsCollector, and tracks whether it
 * is collected and which collector holds it. The collector calls NotifyCollected or Reject, and
 * UndoCollect reports back through NotifyUndoCollect. Dragging an already collected item first
 * undoes the collection when that is allowed. A drag that ends without a drop tweens the item back
 * to its Awake position, first at a height near the camera and then down to its original depth,
 * with return start and end events raised around the trip.
 */
using System.Collections;
using UnityEngine;

[ComponentDescription(Name="Collected Item")]
public class CCollectedItem : ComponentBase,
                              IDragSource
{
    /// <summary>
    /// Special UID constant: item UID which can NOT be collected at all.
    /// </summary>
    public static readonly string NoneItemUid = "_none_item_";
    /// <summary>
    /// Reserved UID that IsInvalid treats like NoneItemUid.
    /// </summary>
    static readonly string BadItemUid = "_bad_item_";

    /// <summary>
    /// Only NotifyCollected sets this, and only UndoCollect clears it.
    /// </summary>
    bool m_isCollected;

    /// <summary>
    /// Decides what StartDrag returns; cleared when the drag is performed or stopped.
    /// </summary>
    bool m_dragInProcess;

    /// <summary>
    /// Item's world position at the beginning.
    /// </summary>
    Vector3 m_storedPosition = Vector3.zero;

    /// <summary>
    /// Item is droppable?
    /// </summary>
    public bool AllowDrag;

    /// <summary>
    /// Item can be RE-Droped when already collected ?
    /// </summary>
    public bool AllowUnCollect;

    /// <summary>
    /// always return "false" on drop/collect items check.
    /// </summary>
    public bool IsBadItem;

    /// <summary>
    /// Item is collected - place it near camera when collect.
    /// </summary>
    public bool PlaceNearCameraOnCollected;

    /// <summary>
    /// If item not collected by droping, return to his previous position.
    /// </summary>
    public bool ReturnToStartPosition = true;

    public string ItemUid = string.Empty;

    /// <summary>
    /// Host Items collector.
    /// </summary>
    CItemsCollector m_hostCollector;

    #region Event Points    

    public EventPoint OnCollected = new EventPoint();
    public EventPoint OnUnCollected = new EventPoint();
    public EventPoint OnRejected = new EventPoint();

    public EventPoint OnReturnStart = new EventPoint();
    public EventPoint OnReturnEnd = new EventPoint();

    #endregion

    #region IDragSource realization

    IDragSource IDragSource.StartDrag()
    {
        if (AllowDrag)
        {
            // A collected item can be dragged only when AllowUnCollect is set; UndoCollect runs
            // first so the collector recounts before the item leaves.
            if (IsCollected)
            {
                if (AllowUnCollect)
                {
                    UndoCollect();

                    m_dragInProcess = true; // start drag.
                }
            }
            else
            {
                m_dragInProcess = true;
            }
        }

        // Null refuses the drag.
        return !m_dragInProcess ? null : this;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
        m_dragInProcess = false;
    }

    void IDragSource.DragStopped()
    {
        m_dragInProcess = false;

        // Performed drags don't return.
        if (ReturnToStartPosition)
        {
            MoveToStartPosition();
        }
    }

    #endregion

    #region Unity methods override

    void Awake()
    {
        Utils.SetupDefaultCollider(gameObject);

        // Records the starting position as the return target.
        OnRelocated();
    }

    #endregion

    #region Utils

    void OnRelocated()
    {
        m_storedPosition = transform.position;
    }

    #endregion

    #region Public properties

    public bool IsCollected
    {
        get { return m_isCollected; }
    }

    public bool IsInvalid
    {
        // Invalid when flagged bad, when the UID is either reserved value, or when it is null or
        // empty; collectors never accept such items.
        get { return IsBadItem || ItemUid == NoneItemUid || ItemUid == BadItemUid || string.IsNullOrEmpty(ItemUid); }
    }

    #endregion

    #region Methods called by manager

    public void NotifyCollected(CItemsCollector collector)
    {
        if (IsCollected)
        {
            throw new BrokenLogicException("Attempt to collect already collected item [{0}]", gameObject);
        }

        // Raised before the state changes, so handlers still see IsCollected as false and no host
        // collector.
        OnCollected.Raise(gameObject);

        m_hostCollector = collector;
        m_isCollected = true;

        if (PlaceNearCameraOnCollected)
        {
            Camera cam = Camera.main;
            Vector3 pos = transform.position;
            // For example, a camera at z -10 with a near plane of 0.3 gives z -8.7, just beyond
            // the near plane.
            pos.z = cam.transform.position.z + cam.nearClipPlane + 1f;
            transform.position = pos;
        }
    }

    /// <summary>
    /// Does nothing unless a collector holds the item and AllowUnCollect is set. The flag is
    /// cleared before the collector is told, so its scan of the scene sees this item as no longer
    /// collected.
    /// </summary>
    public void UndoCollect()
    {
        // NOTE: called before collect FX start!

        if (m_hostCollector != null && AllowUnCollect)
        {
            if (m_isCollected)
            {
                OnUnCollected.Raise(gameObject);
                m_isCollected = false;
            }

            m_hostCollector.NotifyUndoCollect(this);
            m_hostCollector = null;
        }
    }

    public void Reject()
    {
        // Rejecting a collected item only logs; the event is still raised.
        if (IsCollected)
        {
            Debug.LogError(Logs.Fmt("Call Reject for already collected item '{0}' !", gameObject));
        }

        OnRejected.Raise(gameObject);
    }

    #endregion

    #region

    void MoveToStartPosition()
    {
        StartCoroutine(ReturnToStartPosition_Routine());
    }

    void TweenDone(System.Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    void MoveTo(Vector3 position, float time, JobMarker job)
    {
        // When the move ends, iTween calls TweenDone with this action, which marks the job done so
        // the coroutine can continue.
        System.Action action = () => { if (job != null) { job.SetDone(); } };

        iTween.MoveTo(gameObject, Utils.Hash("position", position,
                                             "time", time,
                                             "easetype", "linear",
                                             "oncompletetarget", gameObject,
                                             "oncompleteparams", action,
                                             "oncomplete", "TweenDone"));
    }

    #endregion

    #region Coroutines

    IEnumerator ReturnToStartPosition_Routine()
    {
        StartReturn();

        JobMarker job = new JobMarker();

        // First of all - go up!
        Camera cam = Camera.main;
        Vector3 pos = transform.position;
        // Lifts the item before the sideways move, to the same depth NotifyCollected uses.
        pos.z = cam.transform.position.z + cam.nearClipPlane + 1f;
        transform.position = pos;

        MoveTo(new Vector3(m_storedPosition.x, m_storedPosition.y, pos.z), .5f, job);

        yield return job.WaitForDone(this);

        // The second leg drops the item back to its original depth in 0.2 s, after the 0.5 s move
        // across.
        MoveTo(m_storedPosition, .2f, job);

        yield return job.WaitForDone(this);

        EndReturn();
    }

    #endregion

    /// <summary>
    /// Mark item as returning/not returning anymore.
    /// It sends proper callbacks.
    /// </summary>

    #region Return event raise

    public void StartReturn()
    {
        OnReturnStart.Raise(gameObject);
    }

    public void EndReturn()
    {
        OnReturnEnd.Raise(gameObject);
    }

    #endregion

}
