/*
 * Moves a picked object with the pointer and works out where it is dropped, driven by drag start,
 * update and finish events. HandleDragStarted picks an IDragSource under the pointer and records
 * the dragged object, the grab offset and the original depth. HandleDragUpdated moves that object
 * on each update. HandleDragFinished picks drop targets by region or by point and hands them to
 * HandleDragDestinations, which passes the first accepting IDragDestination to FinishDragDrop.
 * FinishDragDrop notifies the source, restores the saved depth and clears the shared drag state,
 * so a new drag needs a fresh start event.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class DragAndDropController : MonoBehaviour
{
    public enum DropRegionDefinitionType
    {
        ByRegion,
        ByPoint,
        BySourcePosition
    }

    public enum FixationPointType
    {
        PickedPoint,
        SourcePosition
    }

    #region Settings

    /// <summary>
    /// Chooses how HandleDragFinished finds drop targets: a radius around the drop point, a single
    /// pick at the drop point, or a single pick at the dragged object's own screen position.
    /// </summary>
    public DropRegionDefinitionType DropRegionDefinition = DropRegionDefinitionType.ByRegion;
    /// <summary>
    /// Passed as RegionRadius to the region pick, so only ByRegion uses it.
    /// </summary>
    public float DropRegionRadius = 40.0f;
    /// <summary>
    /// With SourcePosition the grab offset shrinks toward zero during the drag, so the object
    /// slides until its own position sits under the pointer.
    /// </summary>
    public FixationPointType FixationPoint = FixationPointType.PickedPoint;

    #endregion

    // Vars

    private GameObject m_currentDraggedObject = null;
    private IDragSource m_currentDragSource = null;
    /// <summary>
    /// Pointer world point minus object position in x and y at grab time. For example, a pointer at
    /// (5,3) and an object at (4,2) give (1,1), and updates then place the object at pointer minus
    /// (1,1) so the grabbed spot stays under the finger.
    /// </summary>
    private Vector2 m_dragOffset = Vector2.zero;
    /// <summary>
    /// Depth before the drag; updates overwrite z, and FinishDragDrop puts this value back.
    /// </summary>
    private float m_oldZ;

    [GEvents.EventHandler]
    private void HandleDragStarted(InputEvents.DragStarted ev)
    {
        GameObject pickedObject = GEvents.FuncEvent<PickingHelper.PickAtScreen, GameObject>.Call(new PickingHelper.PickAtScreen { PickAt = ev.Position });
        IDragSource dragSource = (pickedObject != null) ? pickedObject.GetInterface<IDragSource>() : null;

        bool wasReplace = false;
        if (dragSource != null)
        {
            // Check alternative DragSource
            var dragAlternative = dragSource.StartDrag();

            // StartDrag may hand back a different source; a null return cancels the drag, since
            // dragSource becomes null.
            wasReplace = dragAlternative != dragSource;
            dragSource = dragAlternative;

            // Run drag for replace
            if (wasReplace  && dragAlternative != null)
            {
                // The replacement gets its own StartDrag call, because the first call was made on
                // the original source only.
                dragAlternative.StartDrag();
            }
        }

        if (dragSource != null)
        {
            m_currentDragSource = dragSource;

            // Only a Component source gives a GameObject to move, broadcast to and measure
            // against.
            if (dragSource is Component)
            {
                var sourceComponent = dragSource as Component;
                m_currentDraggedObject = sourceComponent.gameObject;

                // Broadcasts drag event
                sourceComponent.gameObject.BroadcastMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);

                //// Find offset
                var resVec = Camera.main.ScreenToWorldPoint(new Vector3(ev.Position.x, ev.Position.y, m_currentDraggedObject.transform.position.z));
                m_dragOffset = new Vector2(resVec.x - m_currentDraggedObject.transform.position.x, resVec.y - m_currentDraggedObject.transform.position.y);

                // Save z
                m_oldZ = m_currentDraggedObject.transform.position.z;
            }
            else if (!wasReplace)
            {
                // A non-Component source that was not replaced drags the picked object itself;
                // m_dragOffset and m_oldZ are not set here and keep the values from the previous
                // drag.
                m_currentDraggedObject = pickedObject;
            }
            else
            {
                // Here m_currentDragSource is already set while m_currentDraggedObject keeps its
                // earlier value.
                Debug.LogWarning("Drag source is replaced by Start Drag, but new Source isn't Component - can drag only GameObjects");
            }
        }
    }

    [GEvents.EventHandler]
    private void HandleDragUpdated(InputEvents.DragUpdated ev)
    {
        var cam = Camera.main;
        // While dragged, the object sits just in front of the camera's near plane: camera z plus
        // near clip distance plus 1.
        var screenZ = cam.transform.position.z + cam.nearClipPlane + 1;

        if (m_currentDraggedObject != null)
        {
            // The Vector2 position converts to a Vector3 with z 0 for this call.
            var resVec = cam.ScreenToWorldPoint(ev.Position);
            m_currentDraggedObject.transform.position = new Vector3(resVec.x - m_dragOffset.x, resVec.y - m_dragOffset.y, screenZ);

            // compensate offset (fixation point by source position) 
            if (FixationPoint == FixationPointType.SourcePosition && m_dragOffset != Vector2.zero)
            {
                Vector3 fixationOffset = new Vector3(m_dragOffset.x, m_dragOffset.y, 0.0f);
                Vector3 fixationOffsetTarget = Vector3.zero;

                // Steps the offset toward zero through MotionHelper.LinearStep with a step of
                // Time.deltaTime * 500; once the offset is zero the condition above no longer
                // holds.
                MotionHelper.LinearStep(ref fixationOffset, fixationOffsetTarget, Time.deltaTime * 500.0f);
                m_dragOffset = MathUtils.V2FromV3(fixationOffset);            
            }
        }
        else
        {
            // With no dragged object the source is cleared too, so HandleDragFinished then does
            // nothing.
            m_currentDragSource = null;
        }
    }

    /// <summary>
    /// Scans picked objects in order, and each object's destinations in order; the first AcceptDrag
    /// that returns true wins. The second argument tells FinishDragDrop whether anything was picked
    /// at all, accepting or not.
    /// </summary>
    private void HandleDragDestinations(GameObject[] allPicked)
    {
        IDragDestination dragDestination = null;

        foreach (var GO in allPicked)
        {
            foreach (var drag in GO.GetAllInterfaces<IDragDestination>())
            {
                if (drag.AcceptDrag(m_currentDragSource))
                {
                    dragDestination = drag;
                    break;
                }
            }

            if (dragDestination != null) break;
        }

        FinishDragDrop(dragDestination, allPicked.Length > 0);
    }

    private void ProcessDropByRegion(Vector3 position)
    {
        var ev = new PickingHelper.PickAtScreenRegion();

        ev.PickAt = position;
        ev.Filter = (o) => o.HasInterface<IDragDestination>();
        // The source's own GameObject is excluded so it cannot be its own drop target.
        ev.Ignore = (m_currentDragSource is UnityEngine.Component) ? new GameObject[]{ (m_currentDragSource as UnityEngine.Component).gameObject } : null;
        ev.PickAll = true;
        ev.RegionRadius = DropRegionRadius;
        // Results arrive through this callback rather than as a return value.
        ev.Callback = HandleDragDestinations;

        GEvents.ActionEvent<PickingHelper.PickAtScreenRegion>.Call(ev);
    }

    private void ProcessDropByPoint(Vector3 position)
    {
        var ev = new PickingHelper.PickAtScreen();
        ev.PickAt = position;
        ev.Filter = (go) =>go.HasInterface<IDragDestination>();
        var pickedObject = GEvents.FuncEvent<PickingHelper.PickAtScreen, GameObject>.Call(ev);

        // An empty array when nothing is picked still reaches FinishDragDrop, which then reports a
        // plain stop without a rejection.
        HandleDragDestinations( pickedObject != null ? new GameObject[]{pickedObject} : new GameObject[0] );
        
    }

    [GEvents.EventHandler]
    private void HandleDragFinished(InputEvents.DragFinished ev)
    {
        // Both must be set; a drag that never found a source ends without drop processing.
        if (m_currentDraggedObject != null && m_currentDragSource != null)
        {
            switch (DropRegionDefinition)
            {
                case DropRegionDefinitionType.ByRegion:
                    ProcessDropByRegion(ev.Position);
                    break;
                case DropRegionDefinitionType.ByPoint:
                    ProcessDropByPoint(ev.Position);
                    break;
                case DropRegionDefinitionType.BySourcePosition:
                    {
                        var cam = Camera.main;
                        // Uses where the object is now, converted back to screen space, instead of
                        // the pointer position.
                        var screenPos = cam.WorldToScreenPoint(m_currentDraggedObject.transform.position);
                        ProcessDropByPoint(screenPos);                       
                    }  
                    break;
            }
        }
    }

    /// <summary>
    /// Success calls DragPerformed and broadcasts OnDragPerform with the destination. Failure calls
    /// DragRejected (IDragSource2 only) and broadcasts OnDragRejected when some destination was
    /// picked, then calls DragStopped and broadcasts OnDragStop, so DragStopped runs only on
    /// failure.
    /// </summary>
    private void FinishDragDrop(IDragDestination dragDestination, bool hasSomeDestinations)
    {
        bool result = false;

        if (dragDestination != null)
        {
            result = dragDestination.PerformDrag(m_currentDragSource);
        }

        // Depth is restored before any notification, so handlers see the object at its pre-drag z.
        var pos = m_currentDraggedObject.transform.position;
        pos.z = m_oldZ;
        m_currentDraggedObject.transform.position = pos;

        if (result) 
        { 
            m_currentDragSource.DragPerformed(dragDestination); 
        }

        if (result && m_currentDragSource is UnityEngine.Component)
        {
            (m_currentDragSource as UnityEngine.Component).gameObject.BroadcastMessage("OnDragPerform", dragDestination, SendMessageOptions.DontRequireReceiver);
        }

        if (!result)
        {
            if (hasSomeDestinations)
            {
                if (m_currentDragSource is IDragSource2)
                {
                    (m_currentDragSource as IDragSource2).DragRejected();
                }

                if (m_currentDragSource is UnityEngine.Component)
                {
                    (m_currentDragSource as UnityEngine.Component).gameObject.BroadcastMessage("OnDragRejected", SendMessageOptions.DontRequireReceiver);
                }
            }

            m_currentDragSource.DragStopped();

            if (m_currentDragSource is UnityEngine.Component)
            {
                (m_currentDragSource as UnityEngine.Component).gameObject.BroadcastMessage("OnDragStop", SendMessageOptions.DontRequireReceiver);
            }
        }

        m_currentDraggedObject = null;
        m_currentDragSource = null;

    }



}
