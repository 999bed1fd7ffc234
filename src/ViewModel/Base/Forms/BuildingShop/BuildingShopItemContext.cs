/*
 * Represents one entry in the building shop list. Set copies a type's name, description, preview
 * level and level-1 defence bonus into properties and keeps the slot and the current robot. For
 * decor buildings it may also show progress toward the achievement that unlocks the building.
 * OnOpenCallback then opens the building info form for that type, slot and robot.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;

namespace Assets.ViewModel.Base.Forms.BuildingShop
{
    public class BuildingShopItemContext : SimpleContext, IFakeableContext, ISettableContext<BuildingShopItemContext.Data>
    {
        private int? _slotId;
        /// <summary>
        /// Filled from the shop's robot finder when Set runs, and read again when the info form
        /// opens.
        /// </summary>
        private readonly SceneObjectFinder _surrentSotFinder = new SceneObjectFinder();

        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly IntProperty DefenseValue = new IntProperty();
        public readonly IntProperty BuildingTypeId = new IntProperty();
        public readonly BoolProperty IsLocked = new BoolProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly BoolProperty AchievementProgressVisibility = new BoolProperty();
        public readonly StatueAchievementProgressContext StatueProgress = new StatueAchievementProgressContext();
        public readonly IntProperty TypeId = new IntProperty();
        public SceneObjectType Type { get; private set; }

        public void Set(Data data)
        {
            // A data item without a type leaves every property as it was.
            if (data.Type == null)
                return;
            Type = data.Type;
            TypeId.Set(Type.Id);
            Name.Set(data.Type.Name);
            Description.Set(data.Type.Description);
            BuildingTypeId.Set(data.Type.Id);
            Level.Set(BuildingFormatHelper.GetBuildingPreviewLevel(data.Type, 0));
            // The defence shown is the level-1 bonus, or 0 when that level defines none.
            DefenseValue.Set(data.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(1).DefenceBonusPoints ?? 0);
            _slotId = data.SlotId;
            _surrentSotFinder.SetObject(data.CurrentRobotFinder.GetCorrespondingObject());
            IsLocked.Set(data.IsLocked);

            // Decor slot kind marks statues; other buildings skip the achievement lookup.
            var isStatue = data.Type.BuildingInfo.SlotKind.HasValue && data.Type.BuildingInfo.SlotKind.Value == SlotKindId.Decor;
            //если данное строение статуя - состояние прогресса достижения
            if (isStatue)
                SetStatueProgress();
        }
        public void OnOpenCallback()
        {
            AppViewModel.Forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(Type, _slotId, _surrentSotFinder.GetCorrespondingObject()));
        }

        /// <summary>
        /// Hides the progress block first, then looks for the first missing requirement of type
        /// Achievement. The block is shown only when the user has a quest state for that
        /// achievement and the state is not Completed. No requirements list, no such requirement,
        /// no state or a completed state all leave it hidden.
        /// </summary>
        private void SetStatueProgress()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                AchievementProgressVisibility.Set(false);
                //получаем требуемые достижения
                int? requiredAchievementPrototypeId = null;
                var requiredObject = user.Buying.GetBuyingObject(Type).Buyable.MissingObjects;
                if (requiredObject == null)
                    return;
                var achievement = requiredObject.FirstOrDefault(missingObj => missingObj.RequiredType == RequiredType.Achievement);
                if (achievement != null && user.Quests.GetStateByPrototype(achievement.TypeId) != null)
                    requiredAchievementPrototypeId = achievement.TypeId;

                //если достижения получены и прогресс их выполнения != выполнено - активация подменю с прогрессом выполнения
                if (requiredAchievementPrototypeId != null)
                {
                    var achievementProgress = user.Quests.GetStateByPrototype(requiredAchievementPrototypeId.Value);
                    if (achievementProgress == null)
                        return;

                    if (achievementProgress.StateId == QuestStateId.Completed)
                        return;

                    StatueProgress.Set(user, achievementProgress);
                    AchievementProgressVisibility.Set(true);
                }
            }
        }

        /// <summary>
        /// Placeholder values for the fake preview; properties not listed here are not touched.
        /// </summary>
        public void SetFake()
        {
            Name.Set("Name");
            Description.Set("Description");
            DefenseValue.Set(15);
            BuildingTypeId.Set(101);
            IsLocked.Set(true);
        }

        /// <summary>
        /// Input for Set. IsLocked comes from the shop's missing-requirement check, and
        /// CurrentRobotFinder must be non-null because Set resolves it.
        /// </summary>
        public struct Data
        {
            public SceneObjectType Type;
            public int? SlotId;
            public bool IsLocked;
            public SceneObjectFinder CurrentRobotFinder;
        }
    }
}
