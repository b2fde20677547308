/*
 * Plays a recorded input script through an auto-player input device and stops it when a real touch
 * arrives. Start registers InputDeviceAutoPlayer with the touch controller. PlayScript then runs
 * RunScript at once or after a delay, and RunScript fetches the device instance and starts
 * playback. m_isPlayed tracks whether playback is running, so HandleTouchBegan can call
 * StopScript.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AutoSubscriber))]
public class InputAutoPlayHelper : MonoBehaviour
{
    public bool PlayOnStart = true;
    /// <summary>
    /// Zero or below, including the default -1, plays without waiting.
    /// </summary>
    public float DelayBeforePlaying = -1f;
    public TextAsset InputScript = null;

    public GameObject HelpingHand = null;

    bool m_isPlayed = false;

    private System.Collections.IEnumerator Start()
    {
        // Waits until the end of the first frame before registering the device.
        yield return new WaitForEndOfFrame();

        GEvents.ActionEvent<TouchController.RegisterDevice>.Call(new TouchController.RegisterDevice { DeviceType = typeof(InputDeviceAutoPlayer) });

        if (PlayOnStart)
        {
            PlayScript();
        }
    }

    public void PlayScript()
    {
        if (DelayBeforePlaying <= 0)
        {
            RunScript();
        }
        else
        {
            StartCoroutine(RunScriptWithDelay_Routine(DelayBeforePlaying));
        }
    }


    public void StopScript()
    {
        var deviceData = new TouchController.GetDeviceInstance { DeviceType = typeof(InputDeviceAutoPlayer) };
        InputDeviceAutoPlayer inputDeviceAutoPlayer = (InputDeviceAutoPlayer)GEvents.FuncEvent<TouchController.GetDeviceInstance, TouchController.InputDevice>.Call(deviceData);
        inputDeviceAutoPlayer.StopScript();
    }

    private System.Collections.IEnumerator RunScriptWithDelay_Routine(float delay)
    {
        yield return new WaitForSeconds(delay);
        RunScript();
    }

    private void RunScript()
    {
        if (InputScript != null)
        {
            if (MTInputState.I == null)
            {
                Debug.LogWarning("Can't start input script, because MTInputState not found !");
                return;
            }

            // If the user already holds a touch, playback is skipped.
            if (MTInputState.I.PrimaryTouch != null)
            {
                Debug.Log("Skip Input Helper");
                return;
            }

            var scriptText = InputScript.text;
            var deviceData = new TouchController.GetDeviceInstance { DeviceType = typeof(InputDeviceAutoPlayer) };
            InputDeviceAutoPlayer inputDeviceAutoPlayer = (InputDeviceAutoPlayer)GEvents.FuncEvent<TouchController.GetDeviceInstance, TouchController.InputDevice>.Call(deviceData);
            if (inputDeviceAutoPlayer != null)
            {
                if (HelpingHand != null)
                {
                    // The helping hand input is on only while the script plays; the completion
                    // callback turns it off and hides the hand.
                    HelpingHand.GetComponent<HelpingHandInput>().IsEnabled = true;
                }
                m_isPlayed = true;
                // The callback runs when playback ends and clears m_isPlayed.
                inputDeviceAutoPlayer.PlayScript(scriptText, delegate()
                {
                    m_isPlayed = false;
                    if (HelpingHand != null)
                    {
                        HelpingHand.GetComponent<HelpingHand>().IsVisible = false;
                        HelpingHand.GetComponent<HelpingHandInput>().IsEnabled = false;
                    }
                });
            }
        }
    }


    [GEvents.EventHandler]
    private void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        // A touch with any uid other than the auto-player's default uid counts as user input and
        // interrupts a running script.
        if(ev.TouchUid != InputDeviceAutoPlayer.DefaultTouchUid && m_isPlayed)
        {
            StopScript();
        }
    }

    [GEvents.EventHandler]
    private void HandleTouchEnded(InputEvents.TouchEnded ev)
    {
    }
}
