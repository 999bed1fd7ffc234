/*
 * Extends the upgradeable building context with clickers for special building types. On each
 * UpdateDetails call, CheckType maps the type id to a clicker type. The bioreactor then shows the
 * altar clicker and the industrial radar shows the radar clicker with its counts. Every other type
 * hides all clickers. Extra subscriptions make the research center follow technology changes and
 * the radar follow raid location changes.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Linq;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.ViewModel.Base.Forms.Radar;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings
{
    class SectorBuildingSpecialClickerContext : SectorBuildingUpgradeableContext
    {
        public enum SpecialClickerType { None, Radar, SkillPointCenter, LogisticCenter, Altar}

        /// <summary>
        /// Placed between the road count and the mine count in RadarClickerText.
        /// </summary>
        private const string RadarClickerTextColorCode = "/[00FF00]";

        /// <summary>
        /// Rewritten by CheckType on every UpdateDetails call, before the switch reads it.
        /// </summary>
        private SpecialClickerType _currentType = SpecialClickerType.None;

        public readonly BoolProperty RadarClickerVisibility = new BoolProperty();
        public readonly StringProperty RadarClickerText = new StringProperty();

        public readonly BoolProperty FreeGiftsVisiility = new BoolProperty();

        public readonly BoolProperty GiftsToSendVisiility = new BoolProperty();

        public readonly BoolProperty SkillPointVisible = new BoolProperty();

        public readonly BoolProperty AltarClickerVisibility = new BoolProperty();

        /// <summary>
        /// Other building types keep only the base subscriptions.
        /// </summary>
        protected override void SubscribeBuilding(UserReadContext user)
        {
            base.SubscribeBuilding(user);
            SceneObject so = user.Sector.GetBuilding(_buildingId);
            if(so != null)
            {
                switch (so.TypeId)
                {
                    case BuildingTypeId.BuildingIdResearchCenter:
                    {
                            Subscriber.Enable<SceneObject>(user.Technologies.OnChanged);
                        break;
                    }
                    case BuildingTypeId.BuildingIdIndustrialRadar:
                        Subscriber.Enable(user.Raids.LocationsChanged);
                        break;
                }
            }
        }

        /// <summary>
        /// Each branch hides the clickers that do not belong to the current type; SkillPointCenter
        /// and LogisticCenter fall to the default branch and hide all of them.
        /// </summary>
        protected override void UpdateDetails(UserReadContext user, SceneObject so)
        {
            base.UpdateDetails(user, so);
            CheckType(so);
            switch (_currentType)
            {
                case SpecialClickerType.Altar:
                    {
                        SetAltarClicker(user);
                        RadarClickerVisibility.Set(false);
                        SkillPointVisible.Set(false);
                        FreeGiftsVisiility.Set(false);
                        break;
                    }
                case SpecialClickerType.Radar:
                    {
                        SetRadarClickerVisibility(user, so);
                        SkillPointVisible.Set(false);
                        AltarClickerVisibility.Set(false);
                        FreeGiftsVisiility.Set(false);
                        break;
                    }
                
                default:
                    RadarClickerVisibility.Set(false);
                    SkillPointVisible.Set(false);
                    AltarClickerVisibility.Set(false);
                    FreeGiftsVisiility.Set(false);
                    break;
            }
        }

        private void CheckType(SceneObject so)
        {
            var currentType = SpecialClickerType.None;

            switch (so.TypeId)
            {
                case BuildingTypeId.BuildingIdIndustrialRadar:
                    currentType = SpecialClickerType.Radar;
                    break;
                case BuildingTypeId.BuildingIdSkillPointCenter:
                    currentType = SpecialClickerType.SkillPointCenter;
                    break;
                case BuildingTypeId.BuildingIdLogisticsCenter:
                    currentType = SpecialClickerType.LogisticCenter;
                    break;
                case BuildingTypeId.BuildingIdBioreactor:
                    currentType = SpecialClickerType.Altar;
                    break;
            }
            _currentType = currentType;
        }

        /// <summary>
        /// Returns -1 while the cached radar location ids are null, which tells
        /// SetRadarClickerVisibility to leave out the mine part of the text.
        /// </summary>
        private int GetMineCount(UserReadContext user)
        {
            var locationsIds = user.Locations.CachedRadarLocationsIds;
            if (locationsIds == null)
                return -1;
            var mines = AppModel.LocationNotes.GetAvailableMines().Count(note => note.IsMine);
            return mines;
        }

        /// <summary>
        /// Visible for the industrial radar when raid locations exist or the mine count is not 0,
        /// and -1 counts as not 0, so with no locations and no cache the text is just 0. For
        /// example, 3 open locations and 2 mines give 3, the prefix, then 2. The text is set even
        /// before the building is built, while the visibility also needs IsBuilt.
        /// </summary>
        private void SetRadarClickerVisibility(UserReadContext user, SceneObject so)
        {
            int roadsAmount = 0;
            int mineAmount = GetMineCount(user);
            bool visible = so.TypeId == BuildingTypeId.BuildingIdIndustrialRadar && (user.Raids.Locations != null || mineAmount != 0);
            if (visible && user.Raids.Locations != null)
            {
                roadsAmount = user.Raids.Locations.Where(l => !l.Closed).AotCount();
            }
            RadarClickerVisibility.Set(visible && so.IsBuilt);
            if (!visible)
                return;
            RadarClickerText.Set($"{roadsAmount}{(mineAmount == -1 ? string.Empty : RadarClickerTextColorCode + mineAmount)}");
        }

        /// <summary>
        /// Shown when there is no conversion job or the job has no finish time.
        /// </summary>
        private void SetAltarClicker(UserReadContext user)
        {
            AltarClickerVisibility.Set(user.ResourcesConversion.CurrentJob == null || !user.ResourcesConversion.CurrentJob.ConversionFinishTime.HasValue);
        }

        /// <summary>
        /// Opens the radar form on its locations tab.
        /// </summary>
        public void OnClickRadarClicker()
        {
            AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarLocations });
        }
    }
}
