/*
 * Decides whether a building's stored resources can be collected now. It needs at least one stored
 * unit, and the building must not be in the sector's clicked-building queue. It also needs either
 * no earlier collection or enough time since the last one.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public static class ResourcesCapacityHelper
    {
        public static bool GetCanCollect(UserReadContext user, SceneObject sceneObject)
        {
            if ((sceneObject.BuildingInfo.LocalStorage.GetAny() < 1) || user.Sector.IsClickedBuildingInQueue(sceneObject.Id))
                return false;

            if (!sceneObject.BuildingInfo.LastTimeCollected.HasValue)
                return true;

            var minimumIntervalMinutes = AppModel.Settings.Features.LocalStorage.MinimumCollectionIntervalMinutes;
            var intervalFromLastCollectionMinutes = user.Normalization.Time - sceneObject.BuildingInfo.LastTimeCollected.Value;
            // The comparison is strictly greater: with a 10-minute minimum, exactly 10 minutes
            // elapsed still returns false.
            return intervalFromLastCollectionMinutes > TimeSpan.FromMinutes(minimumIntervalMinutes);
        }
    }
}
