/*
 * Builds the list of quest items shown for one quest group. Init fixes the group and its localized
 * title once, then each Set call sorts the incoming states, drops items whose quest is gone and
 * appends items for new quests up to a per-group cap. Items that survive a refresh keep their
 * position and their context object, so only new quests create new QuestItemContextTdr instances.
 * The count from the previous Set is kept so that the Done group's limit notification is not
 * pushed again on every refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Quests
{
    public class QuestGroupContext : SimpleContext
    {
        /// <summary>
        /// Cap on items for every group except Done.
        /// </summary>
        private const int MaxItems = 4;
        /// <summary>
        /// Cap on items for the Done group; reaching it can also push a notification.
        /// </summary>
        private const int DoneQuestsLimit = 5;

        public readonly Collection<QuestItemContextTdr> QuestItems = new Collection<QuestItemContextTdr>();
        public readonly StringProperty Title = new StringProperty();
        public readonly BoolProperty IsEmpty = new BoolProperty();

        private QuestGroup _questGroup;
        private CloseQuestContext _closeQuestsContext;
        /// <summary>
        /// Number of states passed to the previous Set call, or 0 after an empty one.
        /// </summary>
        private int _originalQuestsCount;

        public void Init(QuestGroup group, CloseQuestContext closeContext)
        {
            _questGroup = group;
            Title.Set(FetchTitle(_questGroup));
            _closeQuestsContext = closeContext;
        }

        public void Set(UserReadContext user, IEnumerable<QuestState> states)
        {
            var statesList = states.ToList();
            // Hero quests sort first in ascending Weight. All other quests, and any state whose
            // prototype is not found, compare equal, so List.Sort may leave them in any order. For
            // example, hero weights 3 and 1 plus a construction quest sort as 1, 3, construction.
            statesList.Sort((state1, state2) =>
            {
                var quest1 = user.Quests.GetByPrototype(state1.PrototypeId);
                var quest2 = user.Quests.GetByPrototype(state2.PrototypeId);
                if (quest1 == null || quest2 == null)
                    return 0;
                if (quest1.Group != QuestGroup.Hero)
                    return quest2.Group != QuestGroup.Hero ? 0 : 1;
                if (quest2.Group != QuestGroup.Hero)
                    return -1;
                if (quest1.Weight > quest2.Weight)
                    return 1;
                if (quest1.Weight < quest2.Weight)
                    return -1;
                return 0;
            });

            IsEmpty.Set(statesList.Count == 0);
            // An empty input clears the whole collection and resets the stored count, so the next
            // non-empty Set starts the limit check from zero.
            if (IsEmpty)
            {
                _originalQuestsCount = 0;
                QuestItems.Set(null);
                return;
            }

            // Walks backwards so that removing index i does not shift the items still to be
            // checked.
            for (var i = QuestItems.Count - 1; i >= 0; --i)
            {
                var state = statesList.Find(s => s.QuestId == QuestItems[i].QuestId);
                if (state == null)
                    QuestItems.Remove(i);
            }

            foreach (var state in statesList)
            {
                // The cap counts items kept from earlier refreshes too, so new quests are only
                // appended while free slots remain.
                if (_questGroup != QuestGroup.Done && QuestItems.Count >= MaxItems)
                    break;
                if (_questGroup == QuestGroup.Done && QuestItems.Count >= DoneQuestsLimit)
                {
                    // Fires only when the previous Set saw at most the limit. For example, with 5
                    // states before and 6 now it fires once, and with 7 on the next refresh the
                    // stored 6 suppresses it.
                    if (_originalQuestsCount <= DoneQuestsLimit)
                        AppModel.Notifications.Push("forms-formQuest_doneQuestsLimit", NotificationGroupId.None);
                    break;
                }

                // Quests already shown are skipped, so their existing item keeps updating itself.
                var index = QuestItems.FindIndex(q => q.QuestId == state.QuestId);
                if (index == -1)
                    QuestItems.Add(QuestItemContextTdr.Create(user, state, _closeQuestsContext));
            }

            _originalQuestsCount = statesList.Count();
        }

        private static string FetchTitle(QuestGroup group)
        {
            switch (group)
            {
                case QuestGroup.Construction:
                    return Localization.Get("forms-formQuest_construction");
                case QuestGroup.Scientific:
                    return Localization.Get("forms-formQuest_scientific");
                case QuestGroup.Military:
                    return Localization.Get("forms-formQuest_military");
                case QuestGroup.Achievement:
                    return Localization.Get("forms-formQuest_achievements");
                case QuestGroup.Hero:
                    return Localization.Get("forms-formQuest_hero");
                case QuestGroup.Done:
                    return Localization.Get("forms-formQuest_done");
                // Groups without a case, such as any value not listed, get an empty title.
                default:
                    return string.Empty;
            }
        }
    }
}
