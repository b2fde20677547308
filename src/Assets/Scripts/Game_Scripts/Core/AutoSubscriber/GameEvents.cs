using System;
using System.ComponentModel;
using System.Linq;
using static GEvents;

namespace GameEvents
{
    // Very first type for event; predefined event contains its own UID, which
    // could be serialized/unseriealized.
    public class EventUid : IEquatable<EventUid>
    {
        /// <summary>
        /// Identifier for an event. Equality and hashing go by Uid alone, so two instances with the
        /// same number act as the same key.
        /// </summary>
        public EventUid(uint uid)
        {
            Uid = uid;
        }

        public uint Uid { get; private set; }

        #region object overrides

        public override int GetHashCode()
        {
            // Hashes the same value Equals compares, so dictionary lookups stay consistent.
            return Uid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any EventUid, including a subclass, compares by number. Null or another type gives
            // false.
            if (obj is EventUid)
            {
                return Uid.Equals(((EventUid)obj).Uid);
            }

            return false;
        }

        public override string ToString()
        {
            // Prints only the number, so EventUid(42) gives "42".
            return Uid.ToString();
        }

        #endregion

        #region IEquatable<EventUid> Members

        public bool Equals(EventUid other)
        {
            return Uid.Equals(other.Uid);
        }

        #endregion

    }

    /// <summary>
    /// Description here is metadata from System.ComponentModel only and does not change how events
    /// behave.
    /// </summary>
    [Description("Base event; all events must derive from this type.")]
    public abstract class BaseEvent
    {

        /// <summary>
        /// Name for event "auto-load" feature.
        /// Keep in mind when we declare and inherit event like:
        ///     public class Parent { }
        ///     public class Child : Parent { } 
        /// and RTTI for Child will be equal to "Parent.Child" - and this is really hard to update storages
        /// after code refactoring!
        /// </summary>
        public string AutoGenericType { get; set; }
    }

    /// <summary>
    /// Do not use this type directly; use
    /// DeclareEvent statement and inherit your class from it!
    /// </summary>
    /// <typeparam name="TEventType"></typeparam>
    public class ActionEvent<TEventType> : BaseEvent
        where TEventType : ActionEvent<TEventType>
    {
    }

    /// <summary>
    /// Event handler must have at least one argument of type EventHandleArgs.
    /// </summary>
    public class EventHandleArgs
    {
        public bool Stop { get; set; }

        public bool StopCascade { get; set; }

        /// <summary>
        /// Helper post-methods which adds next action for procced.
        /// </summary>
        public Action PostAction { get; set; }
    }

    #region EventDescriptionAttribute

    /// <summary>
    /// Mandatory for all events.
    /// </summary>
    public class EventDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Targeted for WRITE to storage.
        /// </summary>
        public Type NextEventType { get; set; }

        /// <summary>
        /// Local, managing by GEvents::* component.
        /// </summary>
        public HandlerRequirementType HandlerRequirement { get; set; }

        /// <summary>
        /// Targeted for READ from storage.
        /// </summary>
        public Type[] PrevEventTypes { get; set; }
    }
    #endregion

    #region EventHandlerAttribute

    /// <summary>
    /// Event handler attribute: used as mark attribute and extracts cascades
    /// with AttachNext method.
    /// Only for events!
    /// </summary>
    public sealed class EventHandlerAttribute : Attribute
    {
        /// <summary>
        /// We can mark different type of handlers with different names;
        /// but all of it must be a unique (inside one component!).
        /// Use this name in a handler start block (first statement):
        ///     if(!CheckHandleArgs(eventObj, args, ...)) { ... }
        /// </summary>
        public string HandlerName { get; set; }
    }


    #endregion
}
