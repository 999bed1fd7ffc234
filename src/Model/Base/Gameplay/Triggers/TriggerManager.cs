/*
 * Buffers trigger events raised by client code until they are drained. PushEvent maps a client
 * event type to its global type and adds the six mapped types to a shared buffer, unless one of
 * the same type is already waiting. PopEvents hands back the whole buffer and empties it. Both
 * paths lock the buffer, and both do nothing while the triggers feature setting is off.
 * GetTriggerPackId separately finds an opened trigger quest by its discount graphics.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Triggers.Data;

namespace Assets.Model.Base.Gameplay.Triggers
{
    public class TriggerManager
    {
        private readonly List<TriggerEvent> _eventsBuffer;

        public TriggerManager()
        {
            _eventsBuffer = new List<TriggerEvent>();
        }

        /// <summary>
        /// The buffer is copied and cleared under one lock, so an event pushed at the same time
        /// lands in this batch or the next. When the feature is off, an empty list is returned and
        /// the buffer is kept.
        /// </summary>
        public List<TriggerEvent> PopEvents(UserReadContext user)
        {
            var events = new List<TriggerEvent>();
            if (!AppModel.Settings.Features.TriggersEnabled)
                return events;

            List<TriggerEvent> bufferCopy;
            lock (_eventsBuffer)
            {
                bufferCopy = new List<TriggerEvent>(_eventsBuffer);
                _eventsBuffer.Clear();
            }

            return bufferCopy;
        }

        public void PushEvent(ClientTriggerEventType type)
        {
            if (!AppModel.Settings.Features.TriggersEnabled)
                return;

            var globalType = ConvertEventTypeToGlobal(type);
            if (globalType == null)
            {
                return;
            }

            switch (globalType)
            {
                case TriggerEventType.BattleReportOpened:
                case TriggerEventType.SkillTreeOpened:
                case TriggerEventType.TechTreeOpened:
                case TriggerEventType.OutOfWorkers:
                case TriggerEventType.NoPurchasesBankVisit:
                case TriggerEventType.BoostResearch:
                    // globalType cannot be null here, so the default fallback is never used.
                    AddEvent(globalType ?? default(TriggerEventType));
                    break;
            }
        }

        private void AddEvent(TriggerEventType type)
        {
            lock (_eventsBuffer)
            {
                // Events are deduplicated by type: pushing OutOfWorkers twice before a pop keeps
                // one event.
                bool add = true;
                for (int i = 0; i < _eventsBuffer.Count; i++)
                {
                    if (_eventsBuffer[i].EventType == type)
                    {
                        add = false;
                        break;
                    }
                }
                if(add)
                    _eventsBuffer.Add(new TriggerEvent(type));
            }
        }

        /// <summary>
        /// Client types with no case give null, and PushEvent drops them.
        /// </summary>
        private static TriggerEventType? ConvertEventTypeToGlobal(ClientTriggerEventType clientType)
        {
            switch (clientType)
            {
                case ClientTriggerEventType.NoPurchasesBankVisit:
                    return TriggerEventType.NoPurchasesBankVisit;
                case ClientTriggerEventType.OutOfWorkers:
                    return TriggerEventType.OutOfWorkers;

                case ClientTriggerEventType.BattleReportOpened:
                    return TriggerEventType.BattleReportOpened;

                case ClientTriggerEventType.BoostResearch:
                    return TriggerEventType.BoostResearch;

                case ClientTriggerEventType.TechTreeOpened:
                    return TriggerEventType.TechTreeOpened;

                case ClientTriggerEventType.SkillTreeOpened:
                    return TriggerEventType.SkillTreeOpened;
            }

            return null;
        }

        /// <summary>
        /// Returns the quest id of the first opened trigger state with trigger-promotion discount
        /// graphics, or null if there is none.
        /// </summary>
        public static int? GetTriggerPackId(UserReadContext user)
        {
            var state = user.Quests.OpenedStates
                .FirstOrDefault(
                    s => s.IsTrigger && s.DepositDiscount.GraphicsId == DiscountGraphicsId.TriggerPromotion);
            return state == null ? null : (int?)state.QuestId;
        }
    }
}
