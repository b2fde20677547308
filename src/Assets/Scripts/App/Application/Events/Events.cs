using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Global events manager
/// </summary>
public partial class GEvents : IGEventsInternal
{
    /// <summary>
    /// Is event handler required mark
    /// </summary>
    public enum HandlerRequirementType
    {
        /// <summary>
        /// Warning will be generated in case of no subscribers
        /// </summary>
        Default,

        /// <summary>
        /// Exception will be generated in case of no subscribers
        /// </summary>
        Required,

        /// <summary>
        /// There is no limitation for handler existence
        /// </summary>
        NotRequired
    }

    /// <summary>
    /// A exception that is generated while dispatching an event
    /// </summary>
    public class EventRequirementException : Exception
    {
        public Type EventType;

        public EventRequirementException(Type eventType)
            : base(string.Format("Event '{0}' must be handled by its requirment ! ", eventType))
        {
            EventType = eventType;
        }
    }

    /// <summary>
    /// This exception can be thrown in event handler to abort function execution
    /// </summary>
    public class IgnoreCallException : Exception
    {
    }

    /// <summary>
    /// Abstract base class for all events
    /// </summary>
    /// <typeparam name="XEvent">An event type itself</typeparam>
    /// <typeparam name="Result">Event operation result type</typeparam>
    public class BaseEvent<XEvent, Result>
    {
        protected static Result InvokeEvent(XEvent ev)
        {
            // The singleton implements the interface explicitly, so it has to be cast before
            // InvokeEvent can be called.
            return (I as IGEventsInternal).InvokeEvent<XEvent, Result>(ev);
        }
    }

    /// <summary>
    /// Event that hasn't a result value
    /// </summary>
    /// <typeparam name="XEvent">An event type itself</typeparam>
    public class ActionEvent<XEvent> : BaseEvent<XEvent, VoidType>
    {
        public static void Call(XEvent param)
        {
            InvokeEvent(param);
        }

        public static void Call()
        {
            // Needs XEvent to have a public parameterless constructor, otherwise Activator throws
            // when Call is made.
            InvokeEvent(Activator.CreateInstance<XEvent>());
        }
    }

    /// <summary>
    /// Event with result value
    /// </summary>
    /// <typeparam name="XEvent">An event type itself</typeparam>
    /// <typeparam name="Result">Event operation result type</typeparam>
    public class FuncEvent<XEvent, Result> : BaseEvent<XEvent, Result>
    {
        public static Result Call(XEvent param)
        {
            return InvokeEvent(param);
        }

        public static Result Call()
        {
            return InvokeEvent(Activator.CreateInstance<XEvent>());
        }
    }

    /// <summary>
    /// Event that will lives across several frames
    /// </summary>
    /// <typeparam name="XEvent">An event type itself</typeparam>
    public class AsyncEvent<XEvent> : BaseEvent<XEvent, IEnumerator>
    {
        public static IEnumerator Prepare(XEvent param)
        {
            return Prepare(param, null);
        }

        public static IEnumerator Prepare(XEvent param, Action<XEvent> callback)
        {
            // Handlers are called as soon as Prepare runs; only the enumerators they return are
            // driven later by iterating the result.
            return (I as IGEventsInternal).PrepareAsyncEvent(param, callback);
        }

        public static IEnumerator Prepare()
        {
            return Prepare(Activator.CreateInstance<XEvent>(), null);
        }

        public static IEnumerator Prepare(Action<XEvent> callback)
        {
            return Prepare(Activator.CreateInstance<XEvent>(), callback);
        }
    }

    /// <summary>
    /// An event subscriber limitation
    /// </summary>
    public interface ISubscriber
    {
        void Unsubscribe();
    }

    /// <summary>
    /// Marks a method of all services as an event handler
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class EventHandlerAttribute : Attribute
    {
        /// <summary>
        /// Mark handler as disabled
        /// </summary>
        public bool DontHandle;
    }

    /// <summary>
    /// Marks event class as event description of one of other types
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventDescriptionAttribute : Attribute
    {
        /// <summary>
        /// How handler of marked event should be handled
        /// </summary>
        public HandlerRequirementType HandlerRequirement;
    }

    /// <summary>
    /// Marks class as event service require subscribe to global events broadcasting
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class EventsServiceAttribute : Attribute
    {
    }

    /// <summary>
    /// A singleton consturctor
    /// </summary>
    public GEvents()
    {
        // This runs while the static instance is still being assigned, so services created here
        // must not read GEvents.I in their constructors.
        Initialize();
    }
    /// <summary>
    /// A singleton instance
    /// </summary>
    static GEvents m_instance = new GEvents();

    /// <summary>
    /// Registered event filters by event type
    /// </summary>
    private Dictionary<Type, List<FilterEntry>> m_filters;

    /// <summary>
    /// Is events system initialized
    /// </summary>
    private bool m_isInitialized;

    /// <summary>
    /// Registered event handlers by event type
    /// </summary>
    private Dictionary<Type, List<HandlerEntry>> m_handlers = new Dictionary<Type, List<HandlerEntry>>();


    // ============================================
    // IGEventsInternal interface implementation

    /// <summary>
    /// Run handlers of passed event
    /// </summary>
    Result IGEventsInternal.InvokeEvent<XEvent, Result>(XEvent param)
    {
        List<HandlerEntry> handlers = GetFilteredHandlers(param);
        // Copied because GetFilteredHandlers may return the stored list, and handlers may
        // subscribe or unsubscribe while it is being iterated.
        List<HandlerEntry> safeList = handlers != null ? new List<HandlerEntry>(handlers) : null;
        Result result = default(Result);
        if (safeList == null || safeList.Count == 0)
        {
            // With no handlers, the event's requirement decides: log a warning, throw, or silently
            // return default(Result).
            switch (GetHandlerRequirement(typeof(XEvent)))
            {
                case HandlerRequirementType.Default:
                    Debug.LogWarning(Logs.Fmt("No Subscribers for '{0}' - event !", typeof(XEvent)));
                    break;
                case HandlerRequirementType.Required:
                    throw new EventRequirementException(typeof(XEvent));
                default:
                    break;
            }
            return result;
        }
        else if (safeList.Count == 1)
        {
            // A single handler is called without a try block, so its exceptions reach the caller
            // wrapped by DynamicInvoke.
            return (Result)safeList[0].Handler.DynamicInvoke(param);
        }
        // Only the first handler that returns successfully supplies the result. A second
        // successful handler still runs, but its result is dropped and the loop stops. Handlers
        // that throw are skipped, so a later handler can supply the result.
        if (typeof(Result) != typeof(VoidType)) // Function events must returns only 1 result, so
        {
            bool filled = false;
            foreach (HandlerEntry entry in safeList)
            {
                try
                {
                    Result res = (Result)entry.Handler.DynamicInvoke(param);
                    if (filled)
                    {
                        // If not one, just log warning
                        Debug.LogWarning(Logs.Fmt("There is more than 1 subscriber for FuncEvent '{0}'", typeof(XEvent)));
                        break;
                    }
                    result = res;
                    filled = true;
                }
                catch (Exception exc) when (exc.GetBaseException() is IgnoreCallException) // handlers come wrapped in invocation exceptions
                {
                }
                catch (Exception exc)
                {
                    Debug.LogException(exc);
                }
            }
        }
        else // Otherwise - continue traditionally
        {
            // No exceptions are caught here, so the first handler that throws stops the rest and
            // its exception reaches the caller.
            safeList.ForEach(entry => entry.Handler.DynamicInvoke(param));
        }
        return result;
    }

    /// <summary>
    /// Deinitialize service while unloading level
    /// </summary>
    void IGEventsInternal.CloseScene()
    {
        // Only clears the flag; registered handlers and filters stay in place.
        m_isInitialized = false;
    }

    /// <summary>
    /// Prepare co-routine for event execution
    /// </summary>
    IEnumerator IGEventsInternal.PrepareAsyncEvent<XEvent>(XEvent param, Action<XEvent> callback)
    {
        // No requirement check is made for async events; with no handlers the routine finishes on
        // its first step and calls the callback.
        List<HandlerEntry> eventHandlers = GetFilteredHandlers(param);

        List<IEnumerator> routines = new List<IEnumerator>();
        if (eventHandlers != null)
            eventHandlers.ForEach(entry => routines.Add(entry.Handler.DynamicInvoke(param) as IEnumerator));

        return AsyncEvent_Routine(param, callback, routines);
    }

    /// <summary>
    /// Unlink passed event delagates from event clumps
    /// </summary>
    void IGEventsInternal.Unsubscribe(IList<GuidWrapper> entriesId)
    {
        foreach (KeyValuePair<Type, List<HandlerEntry>> kv in m_handlers)
        {
            // Ids are searched in every event type, because one subscriber from AutoSubscribe can
            // hold handlers for several events.
            kv.Value.RemoveAll(entry => ContainsHandler(entriesId, entry));
        }
    }

    // End of IGEventsInternal implementation
    // ============================================



    /// <summary>
    /// Singleton instance
    /// </summary>
    public static GEvents I
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Initialize events system after loading level data
    /// </summary>
    private void Initialize()
    {
        if (m_isInitialized)
            return;
        m_isInitialized = true;

        // Create all marked with [EventsService] attribute services
        List<object> services = new List<object>();
        Type currentType = typeof(GEvents);
        Assembly asm = currentType.Assembly;
        // Only the assembly that declares GEvents is scanned.
        Type[] allTypes = asm.GetTypes();
        foreach (Type t in allTypes)
        {
            // EventsServiceAttribute is declared Inherited = false, so subclasses of a service are
            // not picked up despite the true flag.
            object[] attribs = t.GetCustomAttributes(typeof(EventsServiceAttribute), true);
            if (attribs.Length <= 0)
                continue;
            // The service type needs a public parameterless constructor, or Activator throws here
            // and stops initialization.
            object service = Activator.CreateInstance(t);
            services.Add(service);
        }
        // Every service is constructed before any is subscribed, so an event raised from a service
        // constructor reaches none of them.
        services.ForEach(service => AutoSubscribe(service));
    }

    /// <summary>
    /// Get event handlers storage, if it doesn't exist and createIfError is true
    /// storage will be just created
    /// </summary>
    private List<HandlerEntry> GetHandlers(Type t, bool createNewList)
    {
        // Returns the stored list itself, not a copy; for an unknown type it returns null unless
        // createNewList is true.
        List<HandlerEntry> result = null;
        if (!m_handlers.TryGetValue(t, out result))
        {
            if (createNewList)
            {
                result = new List<HandlerEntry>();
                m_handlers.Add(t, result);
            }
        }
        return result;
    }

    /// <summary>
    /// Find event filters for passed type, sorted by priority
    /// </summary>
    private List<FilterEntry> GetEventFilters(Type eventType)
    {
        List<FilterEntry> result = null;
        if (m_filters != null)
        {
            m_filters.TryGetValue(eventType, out result);
        }
        return result;
    }

    /// <summary>
    /// Filter events delegates through all filters and return
    /// only delegates array that will handle passed event
    /// </summary>
    private List<HandlerEntry> GetFilteredHandlers(object eventData)
    {
        // Lookup is by exact runtime type, so handlers registered for a base event type are not
        // found for a derived one.
        Type eventType = eventData.GetType();
        List<HandlerEntry> handlersToDispatch = GetHandlers(eventType, false);
        // Filters come back sorted by ascending Priority, so lower values run first and see the
        // host list before the others.
        List<FilterEntry> appliedFilters = GetEventFilters(eventType);

        if (handlersToDispatch != null && appliedFilters != null && appliedFilters.Count > 0)
        {
            // Filters work on distinct hosts, not on entries. All handlers added through Subscribe
            // have a null Host, so they share one null item and are kept or dropped together.
            List<object> handlers = new List<object>();
            handlersToDispatch.ForEach(handlerEntry =>
            {
                if (!handlers.Contains(handlerEntry.Host))
                    handlers.Add(handlerEntry.Host);
            });

            // Filter delegates
            appliedFilters.ForEach(filterEntry => filterEntry.Filter.DynamicInvoke(eventData, handlers));

            // Check if changes are here
            if (handlersToDispatch.Count != handlers.Count)
            {
                // Host count can only exceed entry count if a filter added objects. The counts
                // also differ when one host owns several handlers; the rebuild then keeps every
                // entry whose host is still listed. Example: 3 entries from 2 hosts, one host
                // removed, gives 3 != 1.
                if (handlersToDispatch.Count < handlers.Count)
                    throw new Exception(string.Format("Event '{0}' filters return incorrect filtered objects count !", eventType));

                // Exclude all entries with null host
                handlersToDispatch = new List<HandlerEntry>(handlersToDispatch);
                // Works on the copy made just above, so the stored subscription list is untouched
                // for later dispatches.
                handlersToDispatch.RemoveAll(h => !handlers.Contains(h.Host));
            }
        }

        return handlersToDispatch;
    }

    /// <summary>
    /// Subscribe to the action event
    /// </summary>
    /// <typeparam name="XEvent">Type of the event</typeparam>
    /// <param name="handler">Function that will handle events of passed type</param>
    /// <returns>Subscription id</returns>
    public ISubscriber Subscribe<XEvent>(Action<XEvent> handler)
        where XEvent : ActionEvent<XEvent>
    {
        List<HandlerEntry> handlers = GetHandlers(typeof(XEvent), true);
        // Wrapped so an action handler returns VoidType.Value (null) like every other handler and
        // can be cast to Result.
        Func<XEvent, VoidType> wrapperDel = e =>
        {
            handler(e);
            return VoidType.Value;
        };
        GuidWrapper guid = new GuidWrapper();
        // Host stays null, so filters cannot block this handler on its own.
        handlers.Add(new HandlerEntry() { Handler = wrapperDel, Id = guid });
        return new GenericSubscriber(guid);
    }

    /// <summary>
    /// Subscribe to the func event
    /// </summary>
    /// <typeparam name="XEvent">Type of the event</typeparam>
    /// <typeparam name="Result">Operation result type</typeparam>
    /// <param name="handler">Function that will handle events of passed type</param>
    /// <returns>Subscription id</returns>
    public ISubscriber Subscribe<XEvent, Result>(Func<XEvent, Result> handler)
        where XEvent : FuncEvent<XEvent, Result>
    {
        List<HandlerEntry> handlers = GetHandlers(typeof(XEvent), true);
        GuidWrapper guid = new GuidWrapper();
        handlers.Add(new HandlerEntry() { Handler = handler, Id = guid });
        return new GenericSubscriber(guid);
    }

    /// <summary>
    /// Subscribe to the async event
    /// </summary>
    /// <typeparam name="XEvent">Type of the event</typeparam>
    /// <param name="handler">Function that will handle events of passed type</param>
    /// <returns>Subscription id</returns>
    public ISubscriber SubscribeAsync<XEvent>(Func<XEvent, IEnumerator> handler)
        where XEvent : AsyncEvent<XEvent>
    {
        List<HandlerEntry> handlers = GetHandlers(typeof(XEvent), true);
        GuidWrapper guid = new GuidWrapper();
        handlers.Add(new HandlerEntry() { Handler = handler, Id = guid });
        return new GenericSubscriber(guid);
    }

    /// <summary>
    /// Register events filter, that executes right before event broadcasting, so you can
    /// modify list of delegates that was subscribed for certain event, it is usefull
    /// while you need to check event access level
    /// </summary>
    /// <typeparam name="XEvent">Event type</typeparam>
    /// <param name="priority">Filter priority (the less, the higher)</param>
    /// <param name="filter">Filter function</param>
    /// <returns>Id of filter entry</returns>
    public Guid RegisterEventsFilter<XEvent>(int priority, Action<XEvent, List<object>> filter)
    {
        FilterEntry entry = new FilterEntry()
        {
            Priority = priority,
            Filter = filter,
            Uid = new GuidWrapper()
        };
        // Create filters storage if needed
        if (m_filters == null)
            m_filters = new Dictionary<Type, List<FilterEntry>>();

        // Add to storage
        List<FilterEntry> filters = null;
        if (!m_filters.TryGetValue(typeof(XEvent), out filters))
        {
            filters = new List<FilterEntry>();
            m_filters.Add(typeof(XEvent), filters);
        }
        filters.Add(entry);
        // Re-sorted on every add so dispatch can run filters in order. List.Sort is not stable, so
        // filters with equal priority have no fixed order.
        filters.Sort((e1, e2) => e1.Priority.CompareTo(e2.Priority));
        return entry.Uid;
    }

    /// <summary>
    /// Remove events filter by uid
    /// </summary>
    /// <param name="g">Unique id of filter</param>
    public void RemoveEventsFilter(Guid g)
    {
        foreach (KeyValuePair<Type, List<FilterEntry>> kvp in m_filters)
        {
            // Removes only the first entry found with this id.
            int index = kvp.Value.FindIndex(e => (Guid)e.Uid == g);
            if (index >= 0)
            {
                kvp.Value.RemoveAt(index);
                break;
            }
        }
    }

    /// <summary>
    /// Find type which as a parent have BaseEvent
    /// </summary>
    private static Type Get_BaseEventType(Type t)
    {
        // Starts from the parent of t, so t itself is never returned. Returns null when no
        // ancestor is a BaseEvent. Example: for E : ActionEvent<E>, the walk passes ActionEvent<E>
        // and returns BaseEvent<E, VoidType>.
        Type param = null;
        Type current = t;
        do
        {
            current = current.BaseType;
            if (current == null || current.BaseType == null)
                break;
            if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(BaseEvent<,>))
                param = current;
        }
        while (param == null);
        return param;
    }

    /// <summary>
    /// Autosubscribe all events handler in obj instance
    /// </summary>
    /// <param name="obj">Object, that will be subscribed</param>
    /// <returns>Created subscriber</returns>
    public ISubscriber AutoSubscribe(object obj)
    {
        // A null object gets null back, not a subscriber.
        if (obj == null)
            return null;
        Type t = obj.GetType();
        List<GuidWrapper> added = new List<GuidWrapper>();
        // Iterate all object methods
        var methods = Tornevio.TypeUtils.GetAllMethods(t, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        foreach (MethodInfo methodInfo in methods)
        {
            // If it has on parameter and this parameter is derived from one of the event classes
            // it is a event handler
            ParameterInfo[] parameters = methodInfo.GetParameters();
            // A handler takes exactly one parameter, the event.
            if (parameters == null || parameters.Length != 1)
                continue;
            Type eventDataType = Get_BaseEventType(parameters[0].ParameterType);
            if (eventDataType == null)
                continue;

            // If it has the attribute too, it was marked as an event handler
            object[] attribs = methodInfo.GetCustomAttributes(typeof(EventHandlerAttribute), true);
            if (attribs == null || attribs.Length == 0)
                continue;
            EventHandlerAttribute attrib = (EventHandlerAttribute)attribs[0];

            // If EventHandler attribute marked as dontHandle - skip this event handling
            if (attrib.DontHandle)
                continue;

            // Derived class has 2 type arguments, the first is param type and the second is a result type
            Type eventType = eventDataType.GetGenericArguments()[0];
            // Example: for E : ActionEvent<E> the arguments are E and VoidType. The handler is
            // keyed by E, not by the parameter's own declared type.
            Type handlerResultType = eventDataType.GetGenericArguments()[1];
            // Call handler call wrapper
            // We must create this delegate, because base generic type has 2 parameters and
            // dismathed parameters and result type may occur, so we wrap this functions to make
            // all these parameters, which we don't have access, default
            CallWrap wrap = new CallWrap()
            {
                Target = obj,
                Method = methodInfo,
                ParameterType = eventType,
                ResultType = handlerResultType
            };
            // Every auto-subscribed handler becomes a CallDelegate that takes and returns object,
            // whatever the method's real signature.
            CallDelegate handlerDelegate = wrap.Call;
            GuidWrapper guid = new GuidWrapper();
            // Add handler entry
            List<HandlerEntry> handlers = GetHandlers(eventType, true);
            // Host is set so event filters can block this object's handlers.
            handlers.Add(new HandlerEntry() { Handler = handlerDelegate, Id = guid, Host = obj });
            added.Add(guid);
        }
        // One subscriber holds every id added here, so Unsubscribe removes all of obj's handlers
        // at once. An object with no handlers gets a subscriber with an empty list.
        GenericSubscriber subscriber = new GenericSubscriber(added);
        subscriber.Marker = obj;
        return subscriber;
    }

    /// <summary>
    /// Get handler requirment type from event type by custom attribute
    /// </summary>
    private static HandlerRequirementType GetHandlerRequirement(Type eventType)
    {
        // Both the attribute and this lookup allow inheritance, so a derived event takes the
        // requirement of its nearest described ancestor.
        object[] attrib = eventType.GetCustomAttributes(typeof(EventDescriptionAttribute), true);
        if (attrib == null || attrib.Length == 0)
            return HandlerRequirementType.Default;
        return ((EventDescriptionAttribute)attrib[0]).HandlerRequirement;
    }

    /// <summary>
    /// Enumerate collections until each of them has result
    /// </summary>
    /// <typeparam name="XEvent">Type of event data</typeparam>
    /// <param name="param">Event instance</param>
    /// <param name="callback">User callback</param>
    /// <param name="routines">All handler co-routines</param>
    private IEnumerator AsyncEvent_Routine<XEvent>(XEvent param, Action<XEvent> callback, IEnumerable<IEnumerator> routines)
    {
        // The iterator body runs lazily, so routines first advance when the caller first moves
        // this enumerator.
        RoutineManager routineManager = new RoutineManager();
        foreach (IEnumerator routine in routines)
        {
            routineManager.RunRoutine(routine);
        }
        // Update all routines until each of them has finished
        while (routineManager.Update())
        {
            // All handler routines advance one step per iteration; the callback runs only after
            // the last one ends.
            yield return null;
        }
        // Invoke callback at the end if needed
        if (callback != null)
            callback(param);
    }

    /// <summary>
    /// Check if delegate with passed id is in provided list
    /// </summary>
    private static bool ContainsHandler(IEnumerable<GuidWrapper> entriesId, HandlerEntry handler)
    {
        foreach (GuidWrapper id in entriesId)
        {
            if (Equals(id, handler.Id))
                return true;
        }
        return false;
    }
}
