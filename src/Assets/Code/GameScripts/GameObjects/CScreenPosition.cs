/*
 * Raises OnScreenIn the first time the object's position projects inside the main camera's pixel
 * rectangle. After that, it raises OnScreenOut the first time the position leaves it. Each event
 * fires at most once per component.
 */
using UnityEngine;

[ComponentDescription(Name = "Screen In Out Component")]
public class CScreenPosition : ComponentBase
{
    bool m_messageInSend;
    bool m_messageOutSend;

    public EventPoint OnScreenIn = new EventPoint();
    public EventPoint OnScreenOut = new EventPoint();

    void Update()
    {
        // Once both flags are set, the per-frame projection stops entirely.
        if(!m_messageInSend || !m_messageOutSend)
            CheckPosition();
    }

    void CheckPosition()
    {
        // WorldToScreenPoint gives pixel x/y, and Rect.Contains uses only those two components.
        Vector3 currentPos = Camera.mainCamera.WorldToScreenPoint(transform.position);

        if(!m_messageInSend)
        {
            Rect pixelRect = Camera.mainCamera.pixelRect;
            if(pixelRect.Contains(currentPos))
            {
                m_messageInSend = true;
                OnScreenIn.Raise(gameObject);
            }
        }else if(!m_messageOutSend)
        {
            if(!Camera.mainCamera.pixelRect.Contains(currentPos))
            {
                m_messageOutSend = true;
                OnScreenOut.Raise(gameObject);
            }
        }
    }
}
