/*
 * Fills the info popup for one alliance achievement from the static type found by State.TypeId,
 * showing its current level and what comes next. Set clamps the stored level to the number of
 * level entries, then uses it to pick the icon, the reached goal and a running summary of bonuses.
 * When the level is below the maximum, Set also shows the next goal, the progress toward it and
 * only the bonuses that change at that next level. When State is null or no type matches the id,
 * no property is set. The two bonus helpers share the same five bonus fields and localization keys
 * but differ in which levels they read.
 */
namespace Assets.ViewModel.Base.Forms.Clans
{
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay.Achievements;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using System;
    using System.Linq;
    using System.Text;

    public class AllianceAchievementInfoPopupContext : PopupContext<AllianceAchievementInfoPopupContext.State>
    {
        public readonly StringProperty Header = new StringProperty();
        public readonly StringProperty SpriteName = new StringProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly IntProperty MaxLevel = new IntProperty();
        public readonly StringProperty NoLevel = new StringProperty();
        public readonly StringProperty LevelFromMax = new StringProperty();
        public readonly StringProperty GoalText = new StringProperty();
        public readonly StringProperty GoalValue = new StringProperty();
        public readonly StringProperty AllianceBonusText = new StringProperty();
        public readonly StringProperty UserBonusText = new StringProperty();
        public readonly StringProperty NextGoalText = new StringProperty();
        public readonly StringProperty CurrentText = new StringProperty();
        public readonly StringProperty NextAllianceBonusValue = new StringProperty();
        public readonly StringProperty NextUserBonusValue = new StringProperty();
        public readonly BoolProperty IsMaxLevel = new BoolProperty();
        public readonly BoolProperty HideCurrentText = new BoolProperty();

        public AllianceAchievementInfoPopupContext()
        {
        }

        protected override void Set()
        {
            if (this.CurrentState != null)
            {
                AllianceAchievementType achievementType = StaticData.Current.AllianceData.GetAchievementType(this.CurrentState.TypeId);
                if (achievementType != null)
                {
                    this.Header.Set(achievementType.TextName);
                    this.Level.Set(this.CurrentState.Level);
                    // Each entry in LevelInfos is one level, so the entry count is the maximum
                    // level.
                    this.MaxLevel.Set(achievementType.LevelInfos.Count<AllianceAchievementLevelInfo>());
                    this.NoLevel.Set(Localizer.Instance.Localize("controls-clan_achievement_not_gained", new object[] { achievementType.TextName }));
                    // Clamps a stored level above the maximum so that reachedLevel - 1 stays a
                    // valid index; for example, Level 7 with 5 entries gives reachedLevel 5 and
                    // reads entry 4.
                    int reachedLevel = Math.Min(this.Level.Value, this.MaxLevel.Value);
                    if (achievementType.GraphicsInfo != null)
                    {
                        // Level 0 has no entry to read, so the background is shown; otherwise the
                        // icon of entry reachedLevel - 1 is used, for example entry 2 for level 3.
                        this.SpriteName.Set((reachedLevel > 0) ? achievementType.GraphicsInfo.LevelInfo[reachedLevel - 1].Icon : achievementType.GraphicsInfo.Background);
                    }
                    // Uses the unclamped level, so Level 7 with 5 entries reads 7/5.
                    this.LevelFromMax.Set(this.Level.Value.ToString() + '/' + this.MaxLevel.Value);
                    if (reachedLevel > 0)
                    {
                        // The reached level's goal value is wrapped in the opening tag and the
                        // closing [-] before it is placed into the TextGoal pattern; at level 0,
                        // GoalText and AllianceBonusText are left untouched.
                        this.GoalText.Set(string.Format(achievementType.TextGoal, string.Format("{0}{1}[-]", "[82BDF9]", achievementType.LevelInfos[reachedLevel - 1].Value)));
                        this.AllianceBonusText.Set(this.GetAllianceBonusesSummary(achievementType.LevelInfos, reachedLevel - 1));
                    }
                    // True once Level reaches or passes the entry count, which includes a type
                    // with no entries and Level 0.
                    this.IsMaxLevel.Set(((ReadProperty<int>) this.MaxLevel) <= ((ReadProperty<int>) this.Level));
                    // The progress text is hidden when the caller passed no current value.
                    this.HideCurrentText.Set(!this.CurrentState.Value.HasValue);
                    if (!((ReadProperty<bool>) this.IsMaxLevel))
                    {
                        // Level is below the entry count here, and because entries are indexed
                        // from 0, LevelInfos[Level] is the next level: Level 2 of 5 reads entry 2,
                        // the third level.
                        this.NextGoalText.Set(string.Format(achievementType.TextGoal, string.Format("{0}{1}[-]", "[82BDF9]", achievementType.LevelInfos[((ReadProperty<int>) this.Level)].Value)));
                        // A missing current value is shown as 0 against the next goal's value.
                        this.CurrentText.Set(string.Format(achievementType.TextProgress, this.CurrentState.Value.HasValue ? ((object) this.CurrentState.Value.Value) : ((object) 0L), achievementType.LevelInfos[((ReadProperty<int>) this.Level)].Value));
                        this.NextAllianceBonusValue.Set(this.GetAllianceBonuses(achievementType.LevelInfos, (int) this.Level));
                    }
                }
            }
        }

        public void ClosePopup()
        {
            this.Close(false);
        }

        /// <summary>
        /// Lists the bonuses that a single level adds or changes, one localized line each, so the
        /// result ends with a line break when it is not empty.
        /// </summary>
        private string GetAllianceBonuses(AllianceAchievementLevelInfo[] levelInfos, int level)
        {
            StringBuilder builder = new StringBuilder();
            AlianceAchievementBonusInfo bonusInfo = levelInfos[level].BonusInfo;
            // Level 0 is compared against a newly constructed info instead of a previous entry.
            AlianceAchievementBonusInfo previousBonusInfo = (level > 0) ? levelInfos[level - 1].BonusInfo : new AlianceAchievementBonusInfo();
            // A bonus is listed only when it is positive at this level and differs from the
            // previous level by more than 0.0001, which skips values carried over unchanged; the
            // rating coefficient is shown multiplied by 100, so 0.05 reads as 5.
            if ((bonusInfo.BonusAllianceRatingK > 0.0) && (Math.Abs((double) (bonusInfo.BonusAllianceRatingK - previousBonusInfo.BonusAllianceRatingK)) > 0.0001))
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Alliance_Rating"), bonusInfo.BonusAllianceRatingK * 100.0));
            }
            if ((bonusInfo.AntigenBonus > 0.0) && (Math.Abs((double) (bonusInfo.AntigenBonus - previousBonusInfo.AntigenBonus)) > 0.0001))
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Antigen"), bonusInfo.AntigenBonus));
            }
            if ((bonusInfo.AttackBonus > 0.0) && (Math.Abs((double) (bonusInfo.AttackBonus - previousBonusInfo.AttackBonus)) > 0.0001))
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Attack"), bonusInfo.AttackBonus));
            }
            if ((bonusInfo.DefenseBonus > 0.0) && (Math.Abs((double) (bonusInfo.DefenseBonus - previousBonusInfo.DefenseBonus)) > 0.0001))
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Defense"), bonusInfo.DefenseBonus));
            }
            if ((bonusInfo.IntelligenceBonus > 0.0) && (Math.Abs((double) (bonusInfo.IntelligenceBonus - previousBonusInfo.IntelligenceBonus)) > 0.0001))
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Intelligence"), bonusInfo.IntelligenceBonus));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Summarizes every bonus in force at the given level index, rather than only the changes
        /// made at it.
        /// </summary>
        private string GetAllianceBonusesSummary(AllianceAchievementLevelInfo[] levelInfos, int level)
        {
            StringBuilder builder = new StringBuilder();
            AlianceAchievementBonusInfo info = new AlianceAchievementBonusInfo();
            // Walks every level up to and including the given index, and each positive value
            // replaces the one before it. The latest level that sets a bonus wins and values are
            // not added up: attack 5 at entry 0, none at entry 1 and 8 at entry 2 gives 8.
            for (int i = 0; i <= level; i++)
            {
                AlianceAchievementBonusInfo bonusInfo = levelInfos[i].BonusInfo;
                if (bonusInfo.BonusAllianceRatingK > 0.0)
                {
                    info.BonusAllianceRatingK = bonusInfo.BonusAllianceRatingK;
                }
                if (bonusInfo.AntigenBonus > 0.0)
                {
                    info.AntigenBonus = bonusInfo.AntigenBonus;
                }
                if (bonusInfo.AttackBonus > 0.0)
                {
                    info.AttackBonus = bonusInfo.AttackBonus;
                }
                if (bonusInfo.DefenseBonus > 0.0)
                {
                    info.DefenseBonus = bonusInfo.DefenseBonus;
                }
                if (bonusInfo.IntelligenceBonus > 0.0)
                {
                    info.IntelligenceBonus = bonusInfo.IntelligenceBonus;
                }
            }
            // Only bonuses left positive after the walk are printed, in the same order and format
            // as GetAllianceBonuses.
            if (info.BonusAllianceRatingK > 0.0)
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Alliance_Rating"), info.BonusAllianceRatingK * 100.0));
            }
            if (info.AntigenBonus > 0.0)
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Antigen"), info.AntigenBonus));
            }
            if (info.AttackBonus > 0.0)
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Attack"), info.AttackBonus));
            }
            if (info.DefenseBonus > 0.0)
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Defense"), info.DefenseBonus));
            }
            if (info.IntelligenceBonus > 0.0)
            {
                builder.AppendLine(string.Format(Localizer.Instance.Localize("allianceAchievementBonus_Intelligence"), info.IntelligenceBonus));
            }
            return builder.ToString();
        }

        public class State
        {
            public AllianceAchievementTypeId TypeId;
            /// <summary>
            /// Current progress toward the achievement; null hides the progress text and is shown
            /// as 0.
            /// </summary>
            public long? Value;
            /// <summary>
            /// Level already reached; 0 means none yet.
            /// </summary>
            public int Level;

            public State(AllianceAchievementTypeId typeId, int level, long? value)
            {
                this.TypeId = typeId;
                this.Level = level;
                this.Value = value;
            }
        }
    }
}
