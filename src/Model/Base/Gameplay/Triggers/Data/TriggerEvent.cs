/*
 * Serializable trigger event that holds only its type, under JSON key "e".
 */
using Json;

namespace Assets.Model.Base.Gameplay.Triggers.Data
{
    public class TriggerEvent
    {
        public TriggerEvent(TriggerEventType type)
        {
            EventType = type;
        }

        [Json(name: "e")]
        public TriggerEventType EventType;
    }
}
