// Stand-in for NGUI 3.x UICamera (Tasharen): as NGUI's own, it sends OnClick and OnDragStart/OnDrag(Vector2)/OnDragEnd to the collider under the mouse on the layers its camera renders.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public int eventReceiverMask = -1;
    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;

    private GameObject m_pressed;
    private Vector2 m_pressPosition;
    private Vector2 m_lastPosition;
    private bool m_dragStarted;
    private bool m_clickable;

    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera uiCamera in FindObjectsOfType(typeof(UICamera)))
        {
            Camera cam = uiCamera.GetComponent<Camera>();
            if (cam != null && (cam.cullingMask & (1 << layer)) != 0)
            {
                return uiCamera;
            }
        }
        return null;
    }

    private GameObject Raycast(Vector2 position)
    {
        Camera cam = GetComponent<Camera>();
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(position), out hit, Mathf.Infinity, cam.cullingMask & eventReceiverMask))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    private void Notify(string message, object param)
    {
        if (m_pressed != null)
        {
            m_pressed.SendMessage(message, param, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Only the left mouse button is read, and only OnDragStart, OnDrag, OnDragEnd and OnClick are
    /// sent. NGUI's UICamera also sends OnPress, OnHover and OnSelect, and it handles touches.
    /// </summary>
    private void Update()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = Raycast(position);
            m_pressPosition = m_lastPosition = position;
            m_dragStarted = false;
            m_clickable = true;
        }
        else if (m_pressed != null && Input.GetMouseButton(0))
        {
            Vector2 delta = position - m_lastPosition;
            m_lastPosition = position;
            float moved = (position - m_pressPosition).magnitude;
            m_clickable = m_clickable && moved <= mouseClickThreshold;
            if (!m_dragStarted && moved > mouseDragThreshold)
            {
                m_dragStarted = true;
                Notify("OnDragStart", null);
            }
            if (m_dragStarted && delta != Vector2.zero)
            {
                Notify("OnDrag", delta);
            }
        }
        if (m_pressed != null && Input.GetMouseButtonUp(0))
        {
            if (m_dragStarted)
            {
                Notify("OnDragEnd", null);
            }
            if (m_clickable && Raycast(position) == m_pressed)
            {
                Notify("OnClick", null);
            }
            m_pressed = null;
        }
    }
}
