/*
 * Adds a level label to the building context and subscribes to worker, level and construction
 * events of the building. Level becomes the level back prefix plus the level, or null for
 * single-level types other than the consulate, hospital and skill point center. A label change
 * counts as a building change, so a level-up rebuilds Building.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings
{
    public class SectorBuildingLeveledContext : SectorBuildingInfoContext
    {
        private const string LevelBackName = "LevelBack_";
        public readonly StringProperty Level = new StringProperty();
        public readonly BoolProperty UpgradeAvailable = new BoolProperty();

        protected override void SubscribeBuilding(UserReadContext user)
        {
            base.SubscribeBuilding(user);
            SceneObject so = user.Sector.GetBuilding(_buildingId);
            if (so != null)
            {
                Subscriber.Enable(user.Workers.OnChanged);
                Subscriber.Enable(so.ConstructionInfo.Constructable.OnLevelChanged);
                Subscriber.Enable(so.ConstructionInfo.Constructable.OnConstructionStarted);
                Subscriber.Enable(so.ConstructionInfo.Constructable.OnConstructionFinished);
            }
        }

        protected override void ResetDetails()
        {
            Level.Set(null);
        }

        /// <summary>
        /// Both checks run before they are combined, so the Level label is refreshed even when the
        /// base already reports a change.
        /// </summary>
        protected override bool GetBuildingChanged(SceneObject so)
        {
            bool valueBefore = base.GetBuildingChanged(so);
            bool levelChanged = TryChangeLevel(so);
            return valueBefore || levelChanged;
        }

        private bool TryChangeLevel(SceneObject so)
        {
            bool levelChanged;
            if (so.Type.SaleableInfo.LevelsCount == 1 && so.TypeId != BuildingTypeId.BuildingIdConsulate && so.TypeId != BuildingTypeId.BuildingIdHospital &&
                so.TypeId != BuildingTypeId.BuildingIdSkillPointCenter)
            {
                // Сбрасываем значение если здание имеет только 1 уровень
                levelChanged = Level.Set(null);
            }
            else
            {
                // Example: a level-3 building gives LevelBack_3; the return value of Set is taken
                // as whether the label changed.
                levelChanged = Level.Set($"{LevelBackName}{so.Level}");
            }
            return levelChanged;
        }
    }
}
