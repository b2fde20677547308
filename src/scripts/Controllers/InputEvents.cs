/*
 * Declares the touch and drag event types passed through GEvents. Touch begin, update and end
 * carry a touch uid, an index and a screen position; drag start, update and finish carry a
 * position. Each type is marked HandlerRequirementType.NotRequired.
 */
using UnityEngine;

public static class InputEvents
{

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class TouchBegan : GEvents.ActionEvent<TouchBegan>
    {
        public int TouchUid = 0;
        public int TouchIndex = 0;
        public Vector2 Position = Vector2.zero;

        /// <summary>
        /// Index 0 is the primary touch; the drag processor ignores all others.
        /// </summary>
        public bool IsPrimary { get { return TouchIndex == 0; } }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class TouchEnded : GEvents.ActionEvent<TouchEnded>
    {
        public int TouchUid = 0;
        public int TouchIndex = 0;
        public Vector2 Position = Vector2.zero;
        public float DeltaTime;

        public bool IsPrimary { get { return TouchIndex == 0; } }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class TouchUpdated : GEvents.ActionEvent<TouchUpdated>
    {
        public int TouchUid = 0;
        public int TouchIndex = 0;
        public Vector2 Position = Vector2.zero;
        public Vector2 Delta = Vector2.zero;
        public float DeltaTime;

        public bool IsPrimary { get { return TouchIndex == 0; } }
        /// <summary>
        /// Any nonzero delta counts as movement; the drag processor starts a drag on the first such
        /// update.
        /// </summary>
        public bool IsMoved { get { return Delta != Vector2.zero; } }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class DragStarted : GEvents.ActionEvent<DragStarted>
    {
        public Vector2 Position = Vector2.zero;
    }


    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class DragUpdated : GEvents.ActionEvent<DragUpdated>
    {
        public Vector2 Position = Vector2.zero;
        /// <summary>
        /// Filled from the touch update's Delta.
        /// </summary>
        public Vector2 Delta = Vector2.zero;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class DragFinished : GEvents.ActionEvent<DragFinished>
    {
        /// <summary>
        /// The drag processor fills this with the last updated touch position, not the end event's
        /// position.
        /// </summary>
        public Vector2 Position = Vector2.zero;
    }

}
