/*
 * Finishes a technology research at its time during normalization. The base step runs first, so
 * experience, stats, the research message, the notification and the quest check all see the new
 * level. An instant finish skips the message and notification and clears its flag. Acceleration,
 * the technology-changed event and buying state are refreshed last.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventTechnologyFinished:NEventConstruction
    {
        private readonly SceneObject _technology;

        public NEventTechnologyFinished(SceneObject technology, DateTime finishTime)
            :base(technology, finishTime)
        {
            _technology = technology;
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            base.PostProcess(user, fromTime);
            user.Experience.AddPointsForObject(_technology);
            user.Stats.ObjectFinished(_technology);
            if (_technology.ConstructionInfo.InstantFinish)
            {
                _technology.ConstructionInfo.InstantFinish = false;
            }
            else
            {
                // The message is stamped with fromTime, the normalization time before this event,
                // not with the event's own Time.
                user.Messages.TechnologyResearched(_technology.TypeId, _technology.Level, fromTime);
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-report_research_finished", new object[] { _technology.Type.Name, _technology.Level }),
                                    NotificationGroupId.Building, NotificationTransitionType.AdvisersFormTech); //notification
            }
            QuestCompletionByTechnology.TryComplete(user, _technology.TypeId, _technology.Level);
            // Uses fromTime here, whereas the building-finished event passes its own Time.
            user.ConstructionData.UpdateAcceleration(user, fromTime, false);
            user.Technologies.OnChanged.Enqueue(_technology);
            user.Buying.Update(true, true, false);
        }
    }
}
