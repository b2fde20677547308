/*
 * Turns the left mouse button into a single synthetic touch with Uid 10000 for TouchController,
 * raising at most one TouchData per frame: a new touch on press, Ended on release, and Updated
 * with the frame's movement while held. m_isDown keeps presses and releases paired, and
 * m_mousePosition holds the previous frame's position for the delta.
 */
using UnityEngine;

// standalone mouse input device
public class InputDeviceMouse : TouchController.InputDevice
{
    private bool m_isDown;
    private Vector2 m_mousePosition = Vector2.zero;

    public override void UpdateState()
    {
        var _m = (Vector2)Input.mousePosition;
        // Measured against the previous frame even when the button was up, because m_mousePosition
        // is refreshed on every call.
        var _dm = _m - m_mousePosition;

        TouchData touch = null;

        if (Input.GetMouseButtonDown(0))
        {
            if (!m_isDown)
            {
                // State is left at its default value for the press.
                touch = new TouchData()
                {
                    Position = _m,
                    DeltaPosition = Vector2.zero,
                    Uid = 10000
                };
            }
            else
            {
                // The repeated press produces no touch, and m_isDown stays set.
                Debug.LogWarning("Unity input send mouse down twice - without up! - ignoring");
            }
            m_isDown = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (m_isDown)
            {
                touch = new TouchData()
                {
                    Position = _m,
                    DeltaPosition = Vector2.zero,
                    Uid = 10000,
                    State = TouchState.Ended
                };
            }
            else
            {
                Debug.LogWarning("Unity input send mouse up without down ! - ignoring");
            }
            m_isDown = false;
        }
        else if (Input.GetMouseButton(0))
        {
            // An Updated touch is sent on every held frame, including frames where the delta is
            // zero.
            if (m_isDown)
            {
                touch = new TouchData()
                {
                    Position = _m,
                    Uid = 10000,
                    State = TouchState.Updated,
                    DeltaPosition = _dm
                };
            }
        }
        m_mousePosition = _m;

        // Button state is tracked even while the device is disabled, so re-enabling it mid-drag
        // continues the same touch.
        if (touch != null && IsEnabled)
            RaiseInput(new TouchData[]{ touch });
    }
}
