/*
 * Declares test events (action events, an int-returning func event and one marked Required) and
 * listeners whose [EventHandler] methods are hooked up by AutoSubscriber, then checks how GEvents
 * delivers those events. Subscribed builds the listener on an inactive object and activates it
 * only once both components are on it. Other tests cover an event with no handlers, with and
 * without a filter, the GEventsComponent being disabled, EventPoint's Once and DontUse flags, and
 * the cloning of framework components onto another object.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each event type passes itself as the generic argument, and the static Call on that base
    /// raises it.
    /// </summary>
    public class BusPing : GEvents.ActionEvent<BusPing> { }
    public class BusBasePing : GEvents.ActionEvent<BusBasePing> { }
    public class BusUnheard : GEvents.ActionEvent<BusUnheard> { }
    /// <summary>
    /// Value is the input, and the handler's int return is what Call gives back.
    /// </summary>
    public class BusAsk : GEvents.FuncEvent<BusAsk, int> { public int Value; }

    /// <summary>
    /// A Required event with no handler throws EventRequirementException when called.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class BusMustHandle : GEvents.ActionEvent<BusMustHandle> { }

    public class BusBaseListener : MonoBehaviour
    {
        public int BasePings;
        /// <summary>
        /// The handler is private and in the base class, yet it is still found for a BusListener.
        /// </summary>
        [GEvents.EventHandler] private void OnBasePing(BusBasePing e) { BasePings++; }
    }

    public class BusListener : BusBaseListener
    {
        public int Pings;
        [GEvents.EventHandler] void OnPing(BusPing e) { Pings++; }
        /// <summary>
        /// The handler doubles Value, so 21 comes back as 42.
        /// </summary>
        [GEvents.EventHandler] int OnAsk(BusAsk e) { return e.Value * 2; }
    }

    [Collection("Engine")]
    public class EventBusTests
    {
        static BusListener Subscribed()
        {
            EngineHost.Reset();
            var go = new GameObject("listener");
            // The object stays inactive while its components are added. Activation comes last.
            go.SetActive(false);
            var listener = go.AddComponent<BusListener>();
            go.AddComponent<AutoSubscriber>();
            go.SetActive(true);
            return listener;
        }

        [Fact]
        public void AutoSubscriberHandlerGetsActionEventUntilDisabled()
        {
            var listener = Subscribed();
            GEvents.ActionEvent<BusPing>.Call();
            Assert.Equal(1, listener.Pings);
            // Deactivating the object stops delivery, so the second Call leaves Pings at 1.
            listener.gameObject.SetActive(false);
            GEvents.ActionEvent<BusPing>.Call();
            Assert.Equal(1, listener.Pings);
        }

        [Fact]
        public void FuncEventReturnsHandlerValue()
        {
            Subscribed();
            Assert.Equal(42, GEvents.FuncEvent<BusAsk, int>.Call(new BusAsk { Value = 21 }));
        }

        [Fact]
        public void RequiredEventWithoutHandlerThrows()
        {
            // No listener is created here, so the Required event has no handler.
            Assert.Throws<GEvents.EventRequirementException>(() => GEvents.ActionEvent<BusMustHandle>.Call());
        }

        [Fact]
        public void FilteredEventWithoutHandlersOnlyWarns()
        {
            EngineHost.Reset();
            // The filter is registered before the call and removed after it, so later tests run
            // unfiltered. With this filter in place, an event with no handler logs a "No
            // Subscribers" warning.
            var filter = GEvents.I.RegisterEventsFilter<BusUnheard>(0, (e, hosts) => { });
            GEvents.ActionEvent<BusUnheard>.Call();
            GEvents.I.RemoveEventsFilter(filter);
            Assert.Contains(EngineHost.Log, l => l.StartsWith("Warning: No Subscribers"));
        }

        [Fact]
        public void InheritedPrivateHandlerIsSubscribed()
        {
            var listener = Subscribed();
            GEvents.ActionEvent<BusBasePing>.Call();
            Assert.Equal(1, listener.BasePings);
        }

        [Fact]
        public void GEventsComponentDisablesWithoutServices()
        {
            EngineHost.Reset();
            var go = new GameObject("events");
            go.AddComponent<GEventsComponent>();
            go.SetActive(false);
            // Disabling the component with no services present must not log any line starting with
            // "Exception".
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void EventPointRunsOnceActionOnceAndSkipsDontUse()
        {
            var host = new GameObject("host");
            var target = new GameObject("target");
            var once = host.AddComponent<ActionChangeActive>();
            once.Activate = false;
            once.Once = true;
            once.TargetObject = target;
            var unused = host.AddComponent<ActionChangeActive>();
            unused.Activate = false;
            unused.DontUse = true;
            var point = new EventPoint();
            point.AttachedActions.Add(once);
            point.AttachedActions.Add(unused);

            // The first Raise runs the Once action on its TargetObject, not on the host. The
            // DontUse action is skipped.
            point.Raise(host);
            Assert.False(target.activeSelf);
            Assert.True(host.activeSelf);
            target.SetActive(true);
            // The second Raise leaves the target active, and the list afterwards holds only the
            // DontUse action, so the Once action was removed after its run.
            point.Raise(host);
            Assert.True(target.activeSelf);
            Assert.Equal(new ActionBase[] { unused }, point.AttachedActions);
        }

        [Fact]
        public void CloningCopiesEventPointWithActionsOnNewHost()
        {
            var source = new GameObject("source");
            var events = source.AddComponent<CDragAndDropEvents>();
            var action = source.AddComponent<ActionChangeActive>();
            action.Activate = false;
            events.OnStart.AttachedActions.Add(action);
            var copy = new GameObject("copy");

            // The clone's actions must belong to the copy, not to source: the first attached
            // action's gameObject is copy.
            source.GetComponent<FrameworkObject>().CloneFrameworkComponents(copy);
            var cloned = copy.GetComponent<CDragAndDropEvents>();
            Assert.Same(copy, cloned.OnStart.AttachedActions[0].gameObject);
            // OnDragStart on the copy runs the cloned OnStart, which deactivates copy and leaves
            // source active.
            copy.SendMessage("OnDragStart");
            Assert.False(copy.activeSelf);
            Assert.True(source.activeSelf);
        }
    }
}
