// Stand-in for the Adjust SDK's AdjustEvent (com.adjust.sdk): an event token to track.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public string EventToken { get; private set; }
    }
}
