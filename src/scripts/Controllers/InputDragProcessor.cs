/*
 * Turns primary-touch events into drag events. A drag starts when the touch moves or after it has
 * been held for TimeToStartDrag seconds. After that, every update is forwarded as DragUpdated, and
 * release sends DragFinished at the last seen position. Non-primary touches are ignored
 * throughout.
 */
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class InputDragProcessor : MonoBehaviour
{
    public float TimeToStartDrag = 0.5f;

    private float m_dragTimer = 0;
    private bool m_dragInProcess = false;

    private Vector2 m_lastDragPosition = Vector2.zero;
    private Vector2 m_dragInitialPosition = Vector2.zero;

    [GEvents.EventHandler]
    private void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        if (!ev.IsPrimary) return;

        m_dragInitialPosition = ev.Position;
        // The countdown is decremented only in HandleTouchUpdated, so a touch that sends no
        // updates never starts a drag.
        m_dragTimer = TimeToStartDrag;
    }

    private void StartDrag()
    {
        // Callers must check m_dragInProcess first, because a second start throws.
        if (m_dragInProcess) throw new BrokenLogicException("Drag already started when system call 'StartDrag'");


        InputEvents.DragStarted dragStarted = new InputEvents.DragStarted();
        // The drag starts from where the touch began, not where it is now.
        dragStarted.Position = m_dragInitialPosition;
        GEvents.ActionEvent<InputEvents.DragStarted>.Call(dragStarted);

        m_dragInProcess = true;

        m_dragTimer = -1f;
    }

    [GEvents.EventHandler]
    private void HandleTouchUpdated(InputEvents.TouchUpdated ev)
    {
        if (!ev.IsPrimary) return;

        if (m_dragInProcess)
        {
            InputEvents.DragUpdated dragUpdated = new InputEvents.DragUpdated();
            dragUpdated.Position = ev.Position;
            dragUpdated.Delta = ev.Delta;
            GEvents.ActionEvent<InputEvents.DragUpdated>.Call(dragUpdated);

            m_lastDragPosition = ev.Position;
        }
        else if (ev.IsMoved)
        {
            StartDrag();
        }
        

        // Skipped when the movement check above has just started the drag. For example, a
        // TimeToStartDrag of 0.5 with still updates of 0.1 seconds starts the drag on about the
        // fifth update.
        if (!m_dragInProcess)
        {
            m_dragTimer -= Time.deltaTime;

            if (m_dragTimer<=0)
            {
                StartDrag();
            }
        }
        m_lastDragPosition = ev.Position;
    }

    [GEvents.EventHandler]
    private void HandleTouchEnded(InputEvents.TouchEnded ev)
    {
        if (!ev.IsPrimary) return;

        if (m_dragInProcess)
        {
            InputEvents.DragFinished dragFinished = new InputEvents.DragFinished();
            dragFinished.Position = m_lastDragPosition;
            GEvents.ActionEvent<InputEvents.DragFinished>.Call(dragFinished);

            m_dragInProcess = false;
        }
    }

}
