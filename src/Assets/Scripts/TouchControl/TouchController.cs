/*
 * Collects touch input from pluggable InputDevice objects and republishes it as TouchBegan,
 * TouchUpdated and TouchEnded events, each carrying a stable per-touch index. Update polls each
 * enabled device, and a device calls RaiseInput, which reaches NotifyInput. NotifyInput resolves
 * the index from m_touchIndices and raises the matching event. Devices are added in Start (the
 * mouse) or through the RegisterDevice event, and other code finds, enumerates and removes them
 * through the events declared at the end.
 */
using UnityEngine;
using System;
using static GEvents;
using System.Collections.Generic;

// this component is used for getting input from different devices and for notifying input to be used by this framework
[RequireComponent(typeof(AutoSubscriber))]
public class TouchController : MonoBehaviour
{
    private List<InputDevice> m_devices = new List<InputDevice>();
    /// <summary>
    /// Holds one entry per touch between its Began and its Ended, linking the device's uid to the
    /// index handed out.
    /// </summary>
    private List<TouchIndex> m_touchIndices = new List<TouchIndex>();


    /// <summary>
    /// Looks up a device of exactly type T. If none exists, it registers one that Activator builds
    /// from T, so T needs a public parameterless constructor, and then asks again.
    /// </summary>
    public static T GetDevice<T>() where T : InputDevice
    {
        var dev = GetDeviceInstance.Call<T>();
        if (dev == null)
        {
            GEvents.ActionEvent<RegisterDevice>.Call(new RegisterDevice()
            {
                DeviceType = typeof(T)
            });
            dev = GetDeviceInstance.Call<T>();
        }
        return dev;
    }

    private void Start()
    {
        var _dev = new InputDeviceMouse();
        m_devices.Add(_dev);

        m_devices.ForEach(dev =>
        {
            dev.IsEnabled = true;
            dev.AddInputCallback(NotifyInput);
        });
    }

    /// <summary>
    /// Devices that implement IDisposable are disposed but stay in m_devices.
    /// </summary>
    private void OnDisable()
    {
        m_devices.ForEach(dev =>
        {
            var _d = dev as IDisposable;
            if (_d != null)
            {
                _d.Dispose();
            }
        });
    }

    /// <summary>
    /// Returns the highest index in use plus one, not the lowest free one. With no touches it
    /// returns 0; with indices 0 and 1 live, ending 0 and then beginning a new touch yields 2.
    /// </summary>
    private int GetBeganTouchIndex(int uid)
    {
        if (m_touchIndices.Exists(i => i.Uid == uid))
            throw new BrokenLogicException("Touch with uid:{0} already exists !", uid);

        int _firstFreeIndex = -1;
        m_touchIndices.ForEach(i => _firstFreeIndex = Mathf.Max(_firstFreeIndex, i.Index));
        _firstFreeIndex += 1;

        m_touchIndices.Add(new TouchIndex()
        {
            Uid = uid,
            Index = _firstFreeIndex
        });

        return _firstFreeIndex;
    }

    private int GetUpdateTouchIndex(int uid)
    {
        var _t = m_touchIndices.Find(i => i.Uid == uid);
        if (_t == null)
            throw new BrokenLogicException("Touch with uid:{0} isn't began", uid);
        return _t.Index;
    }

    private int GetEndedTouchIndex(int uid)
    {
        var _t = m_touchIndices.Find(i => i.Uid == uid);
        if (_t == null)
            throw new BrokenLogicException("Touch with uid:{0} isn't began", uid);
        // Removing the entry frees the uid for a later Began.
        m_touchIndices.Remove(_t);
        return _t.Index;
    }

    private void NotifyInput(TouchData[] touches)
    {
        if (null == touches || touches.Length < 0)
            return;

        // Index lookups run inside the object initialisers, so a throwing lookup raises no event
        // for that touch. The exception reaches RaiseInput's catch and skips the rest of this
        // batch.
        foreach (var touch in touches)
        {
            switch (touch.State)
            {
                case TouchState.Began:
                    GEvents.ActionEvent<InputEvents.TouchBegan>.Call(new InputEvents.TouchBegan()
                    {
                        Position = touch.Position,
                        TouchUid = touch.Uid,
                        TouchIndex = GetBeganTouchIndex(touch.Uid)
                    });
                    break;
                case TouchState.Updated:
                    GEvents.ActionEvent<InputEvents.TouchUpdated>.Call(new InputEvents.TouchUpdated()
                    {
                        Delta = touch.DeltaPosition,
                        Position = touch.Position,
                        TouchUid = touch.Uid,
                        TouchIndex = GetUpdateTouchIndex(touch.Uid)
                    });
                    break;
                case TouchState.Ended:
                    GEvents.ActionEvent<InputEvents.TouchEnded>.Call(new InputEvents.TouchEnded()
                    {
                        Position = touch.Position,
                        TouchUid = touch.Uid,
                        TouchIndex = GetEndedTouchIndex(touch.Uid)
                    });
                    break;
            }
        }
    }

    private void Update()
    {
        // Devices raise input synchronously from here, so all touch events of a frame are sent
        // during Update.
        m_devices.ForEach(dev =>
        {
            if (dev.IsEnabled)
                dev.UpdateState();
        });
    }

    private class TouchIndex
    {
        public int Uid;
        public int Index;
    }

    public abstract class InputDevice
    {
        private List<System.Action<TouchData[]>>
            m_inputCallbacks = new List<System.Action<TouchData[]>>();

        private bool m_isEnabled = true;

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set { m_isEnabled = value; }
        }

        public void AddInputCallback(Action<TouchData[]> callback)
        {
            m_inputCallbacks.Add(callback);
        }

        /// <summary>
        /// One try wraps the whole loop, so an exception from any callback is logged and the
        /// callbacks after it miss this batch.
        /// </summary>
        protected void RaiseInput(TouchData[] touches)
        {
            try
            {
                m_inputCallbacks.ForEach(callback => callback.Invoke(touches));
            }
            catch (Exception e) // broken user code
            {
                Debug.LogWarning(Logs.Fmt("Exception when input handling: {0}", e));
            }
        }

        public abstract void UpdateState();
    }

    #region events

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class GetDeviceInstance : FuncEvent<GetDeviceInstance, InputDevice>
    {
        public Type DeviceType;

        public static T Call<T>() where T : InputDevice
        {
            var evt = new GetDeviceInstance()
            {
                DeviceType = typeof (T)
            };
            return (T) FuncEvent<GetDeviceInstance, InputDevice>.Call(evt);
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class RegisterDevice : ActionEvent<RegisterDevice>
    {
        public Type DeviceType;
        public Func<InputDevice> DeviceConstructor;
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class UnregisterDevice : ActionEvent<UnregisterDevice>
    {
        public Type DeviceType;
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class ForEachDeviceInstance : ActionEvent<ForEachDeviceInstance>
    {
        public Action<InputDevice> Callback;
    }

    [EventHandler]
    private InputDevice HandleGetDeviceInstance(GetDeviceInstance ev)
    {
        // Matches the exact type, so a subclass of the requested type is not found. If the same
        // type is registered more than once, the first one wins.
        return m_devices.Find(d => d.GetType() == ev.DeviceType);
    }

    [EventHandler]
    private void HandleRegisterDevice(RegisterDevice ev)
    {
        InputDevice dev = null;
        // A constructor delegate takes priority over DeviceType.
        if (ev.DeviceConstructor != null)
            dev = ev.DeviceConstructor.Invoke();
        else if (ev.DeviceType != null)
        {
            var _dev = Activator.CreateInstance(ev.DeviceType);
            if (_dev is InputDevice)
                dev = _dev as InputDevice;
            else
                Debug.LogError(string.Format("Device is not input device [{0}]", _dev.GetType()));
        }

        if (null != dev)
        {
            dev.AddInputCallback(NotifyInput);
            dev.IsEnabled = true;
            // No existing device of the same type is checked for, so registering a type twice
            // keeps two instances polled.
            m_devices.Add(dev);
        }
    }

    [EventHandler]
    private void HandleUnregisterDevice(UnregisterDevice ev)
    {
        // Removes every device of that exact type without disposing it.
        m_devices.RemoveAll(d => ev.DeviceType == d.GetType());
    }

    [EventHandler]
    private void HandleForEachDeviceInstance(ForEachDeviceInstance ev)
    {
        m_devices.ForEach(ev.Callback);
    }

    #endregion
}

/// <summary>
/// A plain carrier for one touch sample, passed from devices to NotifyInput; ToString formats it
/// for logs.
/// </summary>
public class TouchData
{
    public int Uid;
    public Vector2 Position;
    public Vector2 DeltaPosition;
    public TouchState State;


    public override string ToString()
    {
        return string.Format("id:{0}, pos:[{1}], d:[{2}], ({3})", Uid, Position, DeltaPosition, State);
    }
}
