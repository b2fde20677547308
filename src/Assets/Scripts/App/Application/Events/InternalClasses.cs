using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public partial class GEvents
{
    /// <summary>
    /// A structure that contains information about event handler
    /// </summary>
    private class HandlerEntry
    {
        /// <summary>
        /// The object whose method handles the event when added by AutoSubscribe; null for
        /// delegates passed to Subscribe.
        /// </summary>
        public object Host;
        /// <summary>
        /// Handler self
        /// </summary>
        public Delegate Handler;
        /// <summary>
        /// Unique id
        /// </summary>
        public GuidWrapper Id;
    }

    /// <summary>
    /// Structure that contains filter information
    /// </summary>
    private class FilterEntry
    {
        /// <summary>
        /// Unique filter id
        /// </summary>
        public GuidWrapper Uid;

        /// <summary>
        /// Filter priority, Less is higher
        /// </summary>
        public int Priority;

        /// <summary>
        /// Filter itself
        /// </summary>
        public Delegate Filter;
    }

    /// <summary>
    /// Generic subsriber class
    /// </summary>
    private abstract class BaseSubscriber : ISubscriber
    {
        /// <summary>
        /// Set by AutoSubscribe to the subscribed object; unsubscribing does not use it.
        /// </summary>
        public object Marker;

        public void Unsubscribe()
        {
            Unsubscribe_Internal();
        }

        protected abstract void Unsubscribe_Internal();
    }

    /// <summary>
    /// Subscriber for all event types
    /// </summary>
    private class GenericSubscriber : BaseSubscriber
    {
        public GenericSubscriber(GuidWrapper callId)
        {
            m_ids = new List<GuidWrapper>() { callId };
        }

        public GenericSubscriber(List<GuidWrapper> callIds)
        {
            // Keeps the caller's list itself rather than a copy.
            m_ids = callIds;
        }

        /// <summary>
        /// Calling this twice does no harm: the second call finds no matching ids.
        /// </summary>
        protected override void Unsubscribe_Internal()
        {
            (GEvents.I as IGEventsInternal).Unsubscribe(m_ids);
        }

        private List<GuidWrapper> m_ids;
    }

    /// <summary>
    /// Delegate type used for auto subscribed handlers
    /// </summary>
    private delegate object CallDelegate(object p_param);

    /// <summary>
    /// A wrapper class that simplifies function call from auto subscriber
    /// </summary>
    private class CallWrap
    {
        public object Target;
        public MethodInfo Method;
        public Type ResultType;
        public Type ParameterType;
        public object Call(object p_param)
        {
            object result = null;
            // ParameterType is the event's type argument; the method is called without arguments
            // only when that argument is VoidType.
            if (ParameterType == typeof(VoidType))
            {
                result = Method.Invoke(Target, null);
            }
            else
            {
                result = Method.Invoke(Target, new object[] { p_param });
            }
            // Action handlers always give VoidType.Value (null), whatever the method returns.
            return ResultType != typeof(VoidType) ? result : VoidType.Value;
        }
    }
}
