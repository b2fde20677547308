/*
 * Event carrying whether a parental gate window has just appeared (true) or closed (false).
 */
using static GEvents;

[EventDescription(HandlerRequirement = HandlerRequirementType.NotRequired)]
public class ParentalControlUiShowed : ActionEvent<ParentalControlUiShowed>
{
    public ParentalControlUiShowed(bool showed)
    {
        Showed = showed;
    }

    public bool Showed { get; private set; }
}
