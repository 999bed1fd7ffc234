/*
 * Adds construction progress to the leveled building context. When a building is in progress,
 * UpdateDetails turns on normalized refresh ticks and sets the time-left text. RefreshOnNormalized
 * then keeps that text current, and turns the ticks off once the building is gone. The progress
 * fraction and seconds left are set only during UpdateDetails.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings
{
    public class SectorBuildingUpgradeableContext : SectorBuildingLeveledContext
    {
        public readonly BoolProperty InProgress = new BoolProperty();
        public readonly StringProperty LeftConstructionTime = new StringProperty();
        public readonly FloatProperty LeftConstructionSeconds = new FloatProperty();
        public readonly BoolProperty ResetProgress = new BoolProperty();
        public readonly FloatProperty ProgressValue = new FloatProperty();

        /// <summary>
        /// Runs on normalized ticks while UpdateDetails keeps them enabled; a missing building
        /// turns the ticks off.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            SceneObject sceneObject = user.Sector.GetBuilding(_buildingId);
            if (sceneObject == null)
            {
                Subscriber.DisableOnNormalized();
                return;
            }

            RefreshBuildingProgress(sceneObject);
        }

        protected override void ResetDetails()
        {
            base.ResetDetails();
            InProgress.Set(false);
            Subscriber.DisableOnNormalized();
        }

        /// <summary>
        /// An in-progress building starts the ticks and sets the time text at once, while any other
        /// building stops them; ResetProgress is cleared on every update.
        /// </summary>
        protected override void UpdateDetails(UserReadContext user, SceneObject so)
        {
            base.UpdateDetails(user, so);

            if (so.InProgress)
            {
                Subscriber.EnableOnNormalized(user);
                InProgress.Set(true);
                RefreshBuildingProgress(so);
            }
            else
            {
                InProgress.Set(false);
                Subscriber.DisableOnNormalized();
            }
            ResetProgress.Set(false);

            RefreshAnimation(so);
        }

        /// <summary>
        /// Keeps the previous text when no time left is known.
        /// </summary>
        private void RefreshBuildingProgress(SceneObject so)
        {
            if (so.ConstructionInfo.LeftTime.HasValue)
            {
                LeftConstructionTime.Set(so.ConstructionInfo.LeftTime.Value.GetDateTimeString(DateFormatModes.Short, true, false, false));
            }
        }

        /// <summary>
        /// Called only from UpdateDetails, so these values do not follow the ticks. Progress is a
        /// percentage, so 45 becomes 0.45.
        /// </summary>
        private void RefreshAnimation(SceneObject sceneObject)
        {
            if (sceneObject == null || sceneObject.ConstructionInfo == null)
            {
                return;
            }

            if (sceneObject.ConstructionInfo.Progress.HasValue)
            {
                ProgressValue.Set(sceneObject.ConstructionInfo.Progress.Value / 100f);
            }

            if (sceneObject.ConstructionInfo.LeftTime.HasValue)
            {
                LeftConstructionSeconds.Set((float)sceneObject.ConstructionInfo.LeftTime.Value.TotalSeconds);
            }
        }
    }
}
