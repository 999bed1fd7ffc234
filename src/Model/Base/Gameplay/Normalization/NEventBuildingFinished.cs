/*
 * Completes a building's construction or repair when its finish time is reached during
 * normalization. A breakable building above level 0 that is marked broken is treated as repaired:
 * its timing is cleared and the broken flag reset, with no level change. Any other building goes
 * through the base construction step, which raises its level. It then gets a notification, stats
 * and experience, a local storage when needed, and quest checks. Both paths end by refreshing
 * acceleration, workers and buying state, and by enqueueing the sector's building-finished event.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventBuildingFinished:NEventConstruction
    {
        private readonly SceneObject _building;

        public NEventBuildingFinished(SceneObject building, DateTime finishTime)
            :base(building, finishTime)
        {
            _building = building;
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            // The repair branch skips base.PostProcess, so Level stays the same and only
            // OnConstructionFinished is enqueued, not OnLevelChanged.
            if (_building.Type.BuildingInfo.CanBeBroken && _building.Level > 0 && _building.BuildingInfo.Broken)
            {
                _building.ConstructionInfo.ConstructionStartTime = null;
                _building.ConstructionInfo.ConstructionFinishTime = null;
                _building.BuildingInfo.Broken = false;
                _building.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();
            }
            else
            {
                base.PostProcess(user, fromTime);
                // InstantFinish is a one-shot flag: it suppresses the notification for this finish
                // only and is cleared here.
                if (_building.ConstructionInfo.InstantFinish)
                {
                    _building.ConstructionInfo.InstantFinish = false;
                }
                else
                {
                    AppModel.Notifications.PushLocalizedNotification(
                        String.Format(Localizer.Instance.Localize("notification-building_finished"),
                        _building.Type.Name,
                        _building.Level),
                        NotificationGroupId.Building);
                }

                var notApplyBonusForBuilding = _building.Type.BuildingInfo != null && _building.Type.BuildingInfo.NotApplyBonusForBuilding;
                // A rebuilt building whose type id is in the user's deleted list gives no stats or
                // experience. A null list counts as nothing deleted.
                var buildingDeletedByUser = user.Sector.BuildingsDeletedByUserTypeIds != null && user.Sector.BuildingsDeletedByUserTypeIds.Contains(_building.TypeId);
                if (!notApplyBonusForBuilding && !buildingDeletedByUser)
                {
                    user.Stats.ObjectFinished(_building);
                    user.Experience.AddPointsForObject(_building);
                }

                // This runs after the level was incremented, so the new level's storage limit
                // decides. An existing storage is never replaced.
                if (AppModel.Settings.Features.LocalStorage.Enabled && _building.Type.BuildingInfo.GetLevelInfo(_building.Level).LocalStorageLimit != null && _building.BuildingInfo.LocalStorage == null)
                {
                    _building.BuildingInfo.LocalStorage = new Common.Resources();
                }

                QuestCompletionByBuilding.TryComplete(user, _building.TypeId, _building.Level);
            }

            // Runs on both branches and uses the event's own Time, not fromTime.
            user.ConstructionData.UpdateAcceleration(user, Time, false);
            user.Workers.Update();
            user.Buying.Update(true, true, false);
            user.Sector.OnBuildingFinished.Enqueue(_building);
        }
    }
}
