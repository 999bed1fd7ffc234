/*
 * Builds the list of messages for the user's running daily events and rebuilds it whenever quest
 * states or the daily events change. For each running daily-event quest, a message format is
 * fetched using the current notification key. Events whose format is empty are skipped, and each
 * remaining one becomes a GlobalEventMessageContext carrying the quest's deadline. Changing the
 * key marks the context dirty so that the list is rebuilt for the new key.
 */
#region

using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls.GlobalEventsNotification
{
    /// <summary>
    /// Shows messages about active global events.
    /// </summary>
    public class GlobalEventsNotificationContext : RefreshableContext
    {

        #region Fields

        public readonly BoolProperty IsEventsPresent = new BoolProperty();
        public readonly Collection<GlobalEventMessageContext> Messages = new Collection<GlobalEventMessageContext>();

        private string _globalEventNotificationKey;

        #endregion

        #region Constructor

        public GlobalEventsNotificationContext(string globalEventNotificationKey = "")
        {
            _globalEventNotificationKey = globalEventNotificationKey;
        }

        #endregion

        #region Methods

        public void SetGlobalEventNotificationKey(string globalEventNotificationKey)
        {
            // Setting the same key again does nothing, so no rebuild is triggered.
            if (_globalEventNotificationKey == globalEventNotificationKey)
            {
                return;
            }
            _globalEventNotificationKey = globalEventNotificationKey;
            MarkAsDirty();
        }


        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.StatesChanged);
            Subscriber.Enable(AppModel.DailyEvents.OnDailyEventsChanged);
        }


        protected override void Refresh(UserReadContext user)
        {
            UpdateEventsData(user);
        }


        private void UpdateEventsData(UserReadContext user)
        {
            IEnumerable<QuestState> quests = user.Quests.GetQuests(QuestCategoryId.RunningDailyEvent);
            // A fresh collection is filled first and then applied to Messages in a single Set
            // call.
            var messages = new Collection<GlobalEventMessageContext>();
            foreach (QuestState state in quests)
            {
                string messageFormat = user.Quests.GetGlobalEventMessageFormat(state, _globalEventNotificationKey);
                // An empty format means this event has no message for the key, so no entry is
                // made. For example, three running events with one empty format yield two
                // messages.
                if (messageFormat.Length > 0)
                {
                    messages.Add(new GlobalEventMessageContext(state.TimeDeadline, messageFormat));
                }
            }
            Messages.Set(messages);
            // Read after Messages.Set, so it reflects the new list.
            IsEventsPresent.Set(Messages.Count != 0);
        }

        #endregion
    }
}
