using System.Linq;

using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// Popup describing what opens at a given level: raid locations and the level-up quest reward.
    /// State carries the level to inspect.
    /// </summary>
    public class LevelUpMissionContext : PopupContext<LevelUpMissionContext.State>
    {
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Description1 = new StringProperty();
        public readonly StringProperty Description2 = new StringProperty();
        public readonly StringProperty RequiredLocationName = new StringProperty();
        public readonly StringProperty Description3 = new StringProperty();
        public readonly StringProperty TakePreviousTrophyDescription = new StringProperty();
        public readonly BoolProperty ShowLocs = new BoolProperty();
        public readonly BoolProperty ShowAttacking = new BoolProperty();
        public readonly BoolProperty ShowDefensive = new BoolProperty();
        public readonly BoolProperty ShowDescription1 = new BoolProperty();
        public readonly BoolProperty ShowDescription2 = new BoolProperty();
        public readonly BoolProperty ShowDescription3 = new BoolProperty();
        public readonly BoolProperty ShowTrophies = new BoolProperty();
        public readonly BoolProperty ShowUnknowTrophies = new BoolProperty();
        public readonly BoolProperty ShowPossibleTrophies = new BoolProperty();
        public readonly BoolProperty ShowTakePreviousTrophyDescription = new BoolProperty();
        public readonly Collection<TrophyItemContext> QuestReward = new Collection<TrophyItemContext>();
        public readonly IntProperty ItemStateId = new IntProperty();

        public class State
        {
            public int Level;
            public string StoryRaidLocationName;
        }

        /// <summary>
        /// Set is empty, so none of the properties are filled here; the private helpers below are
        /// not called from this class.
        /// </summary>
        protected override void Set()
        {
        }

        private void SetCurrentTrophies()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // A null quest means no level-up quest is current, so the reward list is cleared
                // and the take-previous-reward text is shown instead.
                var quest = user.Quests.GetCurrentLevelUpQuest();

                if (quest == null)
                {
                    QuestReward.Set(null);
                    TakePreviousTrophyDescription.SetLocalizedValue("popup-storyMission-takePreviousReward");
                    ShowTakePreviousTrophyDescription.Set(true);
                    return;
                }

                ShowTakePreviousTrophyDescription.Set(false);
            }
        }
        
        private void SetOpenedMissionInfo()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                RaidLocation attacking = null;
                RaidLocation defending = null;

                // Only open raids of exactly the state's level count. Any kind other than Attack
                // is treated as defensive.
                foreach (var raid in user.Raids.Locations.Where(raid => raid.Level == CurrentState.Level && raid.Closed == false))
                {
                    if (raid.KindId == RaidLocationKindId.Attack)
                    {
                        attacking = raid;
                    }
                    else
                    {
                        defending = raid;
                    }

                    // Stops early once one of each kind is found; without that, later matches
                    // would overwrite the earlier pick, which changes nothing shown since only
                    // presence is used.
                    if (defending != null && attacking != null)
                    {
                        break;
                    }
                }

                ShowAttacking.Set(attacking != null);
                ShowDefensive.Set(defending != null);
                // The location block is shown when at least one kind exists.
                ShowLocs.Set(attacking != null || defending != null);
            }
        }

        [UsedImplicitly]
        public void ClosePopup()
        {
            Close();
        }
    }
}
