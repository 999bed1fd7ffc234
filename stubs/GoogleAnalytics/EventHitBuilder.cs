// Stand-in for the Google Analytics SDK's EventHitBuilder (global namespace): an event hit being
// built.
public class EventHitBuilder
{
    public string EventCategory { get; private set; }
    public string EventAction { get; private set; }

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        EventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        EventAction = eventAction;
        return this;
    }
}
