/*
 * Builds the bindable text and visibility flags for a popup about one alliance achievement, and
 * lets the user claim a personal bonus from it. The caller supplies a State with the achievement
 * type, the alliance's level and progress value, and whether the user may take the bonus. Refresh
 * looks up the static achievement definition, works out what to show, and passes reward text
 * building to SetAllianceBonuses and SetPersonalBonuses. GetReward runs the apply-bonus command,
 * shows an overlay while it runs, and on success calls the caller's callback and marks the context
 * dirty.
 */
using System;
using System.Linq;
using System.Text;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;



namespace Assets.ViewModel.Base.Popups
{
    public class AllianceAchievementPopupContext : PopupContextRefreshable<AllianceAchievementPopupContext.State>
    {
        // General
        public readonly BoolProperty ShowRewardButton = new BoolProperty();
        /// <summary>
        /// True when the stored level equals the number of level entries in the achievement
        /// definition; it decides whether progress and the next reward are shown.
        /// </summary>
        public readonly BoolProperty AchivementFullyCompleted = new BoolProperty();
        public readonly BoolProperty ShowProgress = new BoolProperty();
        public readonly BoolProperty ShowCurrentReward = new BoolProperty();
        public readonly BoolProperty ShowNextCommonReward = new BoolProperty();
        public readonly BoolProperty ShowPersonalReward = new BoolProperty();
        /// <summary>
        /// Set to true only while the apply-bonus command started by GetReward is running.
        /// </summary>
        public readonly BoolProperty ShowOverlay = new BoolProperty(false);
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty DescriptionText = new StringProperty();
        public readonly StringProperty LevelText = new StringProperty();
        public readonly StringProperty CommonRewardCurrent = new StringProperty();
        public readonly StringProperty CommonRewardNext = new StringProperty();
        public readonly StringProperty PersonalReward = new StringProperty();

        // ProgressFragment
        public readonly StringProperty ProgressTitle = new StringProperty();
        public readonly StringProperty ProgressText = new StringProperty();
        public readonly FloatProperty ProgressValue = new FloatProperty();

        /// <summary>
        /// The achievement type and level as plain integers, written on each Refresh.
        /// </summary>
        public readonly IntProperty TypeId = new IntProperty();
        public readonly IntProperty Level = new IntProperty();


        public class State
        {
            public long AllianceId;
            public bool UserCanTakeBonus;
            /// <summary>
            /// Progress value that is compared against the next level's target Value.
            /// </summary>
            public long Value;
            public int Level;
            public AllianceAchievementTypeId AchievementTypeId;
            /// <summary>
            /// Optional; it is called after the bonus command succeeds and before the context is
            /// marked dirty.
            /// </summary>
            public Action ApplyBonusCallback;
        }


        /// <summary>
        /// Left empty because every binding is filled in Refresh, which receives a user read
        /// context.
        /// </summary>
        protected override void Set()
        {

        }

        protected override void Refresh(UserReadContext user)
        {
            // A type that is not in static data throws instead of showing an empty popup.
            var achievement = StaticData.Current.AllianceData.AchievementTypes.FirstOrDefault(at => at.TypeId == CurrentState.AchievementTypeId);
            if (achievement == null) 
                throw new InvalidOperationException("Cannot find achievement for typeId = " + CurrentState.AchievementTypeId);

            // achievement info
            var maxLevel = achievement.LevelInfos.Length;
            var level = CurrentState.Level;
            var typeId = achievement.TypeId;
            var value = CurrentState.Value;

            Title.Set(achievement.TextName);
            Level.Set(level);
            TypeId.Set((int)typeId);
            // Example: level 2 of an achievement with 5 level entries gives the localized label
            // followed by 2/5.
            LevelText.Set(string.Format("{0} {1}/{2}", Localizer.Instance.Localize("controls-allianceAchievementPopup-achievementLevel"), level, maxLevel));
            AchivementFullyCompleted.Set(level == maxLevel);

            // alliance rewarded data
            var levelInfo = achievement.GetLevelInfo(level == 0 ? 1 : level);
            var disabledNotApplyedBonus = user.Stats.AllianceAchievements.FirstOrDefault(a => a.TypeId == typeId);
            // A personal reward needs all three conditions: the caller allows it, the user's stats
            // have an entry for this type, and that entry's bonus is not applied yet.
            ShowPersonalReward.Set(CurrentState.UserCanTakeBonus && disabledNotApplyedBonus != null && disabledNotApplyedBonus.BonusNotApplied);
            // Progress and the personal reward are never shown together, and progress is hidden
            // once the last level is reached.
            ShowProgress.Set(!ShowPersonalReward && !AchivementFullyCompleted);

            if (ShowPersonalReward)
            {
                // Looks up the user bonus for the level after the last applied one. A null result
                // hides the personal reward.
                var bonusInfo = AllianceAchievementHelper.GetNextUserBonus(achievement, disabledNotApplyedBonus.BonusAppliedLevel + 1);
                if (bonusInfo != null)
                    SetPersonalBonuses(bonusInfo);
                else
                {
                    ShowPersonalReward.Set(false);
                    ShowRewardButton.Set(false);
                }
            }

            // The claim button follows the final value of the personal-reward flag.
            ShowRewardButton.Set(ShowPersonalReward);
            ShowCurrentReward.Set(level != 0);
            ShowNextCommonReward.Set(!AchivementFullyCompleted);

            if (ShowCurrentReward)
                SetAllianceBonuses(levelInfo.BonusInfo, true);

            if (!AchivementFullyCompleted)
            {
                // From here on, levelInfo refers to the next level, so the goal text, the progress
                // bar and the next common reward all use its target.
                levelInfo = achievement.GetLevelInfo(level + 1);
                DescriptionText.Set(string.Format(achievement.TextGoal, levelInfo.Value));
            }
            else
            {
                DescriptionText.Set(!AchivementFullyCompleted
                    ? string.Format(achievement.TextGoal, levelInfo.Value)
                    : string.Format(achievement.TextCompleted, levelInfo.Value));
            }

            // progress
            if (ShowProgress)
            {
                ProgressTitle.Set(string.Format("{0}/{1}", value, levelInfo.Value));
                // Example: a value of 30 with a next-level target of 60 gives 0.5. A value of 0
                // returns 0 directly.
                ProgressValue.Set(value == 0 ? 0f : (float)value/levelInfo.Value);
                ProgressText.Set(achievement.TextProgress.Value);
            }

            // While levels remain, this fills the next common reward from the next level's info.
            // Once the achievement is fully completed, it writes the current-reward text again
            // from the top level's info.
            SetAllianceBonuses(levelInfo.BonusInfo, !ShowNextCommonReward);
        }

        /// <summary>
        /// Adds one localized line for each positive alliance bonus field, then writes the block
        /// under the current or the next reward heading, as chosen by current.
        /// </summary>
        private void SetAllianceBonuses(AlianceAchievementBonusInfo bonusInfo, bool current)
        {
            var resultardBonusStr = new StringBuilder();
            // The rating factor is multiplied by 100 before formatting, so a factor of 0.5 is
            // shown as 50.
            if (bonusInfo.BonusAllianceRatingK > 0)
                resultardBonusStr.AppendLine(string.Format(Localizer.Instance.Localize("controls-allianceAchievementBonus-allianceRating"), bonusInfo.BonusAllianceRatingK*100));

            if (bonusInfo.AntigenBonus > 0)
                resultardBonusStr.AppendLine(string.Format(Localizer.Instance.Localize("controls-allianceAchievementBonus-antigenBonus"), bonusInfo.AntigenBonus));

            if (bonusInfo.AttackBonus > 0)
                resultardBonusStr.AppendLine(string.Format(Localizer.Instance.Localize("controls-allianceAchievementBonus-attackBonus"), bonusInfo.AttackBonus));

            if (bonusInfo.DefenseBonus > 0)
                resultardBonusStr.AppendLine(string.Format(Localizer.Instance.Localize("controls-allianceAchievementBonus-defenseBonus"), bonusInfo.DefenseBonus));

            if (bonusInfo.InfluencePoints > 0)
                resultardBonusStr.AppendLine(string.Format("{0} {1}", Localizer.Instance.Localize("controls-allianceInfoControl-influenceText"), AllianceInfoHelper.ConvertAchievementInfluencePoints(bonusInfo.InfluencePoints)));

            // When no bonus is positive, the target property is not changed, so text from an
            // earlier refresh stays.
            if (resultardBonusStr.Length == 0) 
                return;

            if (current)
                CommonRewardCurrent.Set(string.Format("{0}{1}{2}", Localizer.Instance.Localize("controls-allianceAchievementPopup-currentReward"), Environment.NewLine, resultardBonusStr));
            else
                CommonRewardNext.Set(string.Format("{0}{1}{2}", Localizer.Instance.Localize("controls-allianceAchievementPopup-commonReward"), Environment.NewLine, resultardBonusStr));
        }

        /// <summary>
        /// Lists skill points when they are nonzero and adds one line per troop type with its count
        /// and type name. PersonalReward is set only if at least one line was added.
        /// </summary>
        private void SetPersonalBonuses(AlianceAchievementBonusInfo bonusInfo)
        {
            var bonusStr = new StringBuilder();

            if (bonusInfo.BonusUserSkillPoints != 0)
                bonusStr.AppendLine(Localizer.Instance.Localize("controls-allianceAchievementBonus-skillPointForUser", bonusInfo.BonusUserSkillPoints));

            if (bonusInfo.BonusUserTroops != null)
                foreach (var troop in bonusInfo.BonusUserTroops.CountByType)
                {
                    var type = StaticData.GetObjectType(troop.Key);
                    bonusStr.AppendLine(Localizer.Instance.Localize("controls-allianceAchievementBonus-userTroopsBonus", troop.Value + " " + type.Name));
                }

            if (bonusStr.Length != 0)
                PersonalReward.Set(string.Format("{0}{1}{2}", Localizer.Instance.Localize("controls-allianceAchievementPopup-personalReward"), Environment.NewLine, bonusStr));
        }

        public void ClosePopup()
        {
            Close(false);
        }

        /// <summary>
        /// Sends the apply-bonus command for the current type. The overlay shows when the command
        /// starts and clears when it finishes.
        /// </summary>
        public void GetReward()
        {
            var cmd = new AllianceAchievementApplyBonusCmd(CurrentState.AchievementTypeId);
            cmd.IfStarting(cmd1 => ShowOverlay.Set(true));
            cmd.IfOk(cmd1 =>
                {
                    if (CurrentState.ApplyBonusCallback != null)
                        CurrentState.ApplyBonusCallback();
                    MarkAsDirty();
                });
            cmd.IfFinished(cmd1 => ShowOverlay.Set(false));
            cmd.Execute();
        }
    }
}
