/*
 * Base for buttons that dim and stop taking touches when they are unavailable. The collider's
 * enabled flag is the stored on/off state, and the sprite alpha follows it. A button is available
 * when the overridable IsActive is true and, if CheckNetworkState is set, NetworkManager is
 * connected. OnEnable snaps to that state at once, while CheckEnabled fades to it over half a
 * second.
 */
using ND.Network;
using UnityEngine;
using System;

[RequireComponent(typeof(AutoSubscriber))]
public class ActiveInactiveButton : MonoBehaviour
    {
    private const float ActiveAlpha = 1;
    private const float InactiveAlpha = 0.4f;

    public bool CheckNetworkState = true;

    private Color m_color = Color.white;

    // to override
    protected virtual bool IsActive { get { return true; } }

    protected void CheckEnabled()
    {
        // Acts only on a mismatch, where !IsEnabled equals ButtonMustBeEnabled, so repeated calls
        // don't restart a running fade.
        if (ButtonMustBeEnabled != IsEnabled)
            SetButtonEnabled(!IsEnabled);
    }

    private bool ButtonMustBeEnabled
    {
        get
        {
            var res = IsActive;
            if (CheckNetworkState)
                res = res && NetworkManager.Instance.IsConnected;
            return res;
        }
    }

    void OnEnable()
    {
        ForceEnabled(ButtonMustBeEnabled);
    }

    [GEvents.EventHandler]  
    private void NetworkAvailabilityChanged(NetworkAvailabilityChanged ev)
    {
        if (ev.NetworkAvailable)
            NetworkMakesAvailable();
        CheckEnabled();
    }

    // override to start some request and/or update data
    protected virtual void NetworkMakesAvailable()
    {
    }

    void SetColor(Color color)
    {
        m_color = color;
        var rend = renderer.GetComponentInChildren<Renderer>();
        rend.material.color = color;
        var sprite = renderer.GetComponentInChildren<exSprite>();
        if (sprite != null) 
            sprite.color = color;
    }

    protected void ForceEnabled(bool isEnabled)
    {
        collider.enabled = isEnabled;
        var col = Color.white;
        col.a = isEnabled ? ActiveAlpha : InactiveAlpha;
        SetColor(col);
    }


    public bool IsEnabled { get { return collider.enabled; } }

    public void SetButtonEnabled(bool isEnabled)
    {
        collider.enabled = isEnabled;
        var targetAlpha = isEnabled ? ActiveAlpha : InactiveAlpha;
        StopAllCoroutines();
        // The fade starts from m_color's alpha, the last value applied, so a fade cut short by
        // StopAllCoroutines goes on from where it stopped.
        StartCoroutine(MotionHelper.ChangeLinear(m_color.a, targetAlpha, 0.5f, null, (value) =>
        {
            SetColor(new Color(1f, 1f, 1f, value));
        }));
    }
}
