/*
 * Builds the lists of lines shown in the resurrection-losses popup from the state passed in when
 * it opens. Set reads the user once and first decides whether a level was lost. That flag gates
 * the experience-level line, the characteristic lines and the unavailable-equipment line, so it
 * must be computed before them. Experience and characteristic lines go into ExperienceLosses,
 * while skill-point and per-skill lines go into SkillsLosses. Each line is a localized text tagged
 * with a loss type.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroResurrectionLossesContext : PopupContext<HeroResurrectionLossesContext.State>
    {
        public readonly Collection<HeroResurrectionLossesItemContext> ExperienceLosses = new Collection<HeroResurrectionLossesItemContext>();
        public readonly Collection<HeroResurrectionLossesItemContext> SkillsLosses = new Collection<HeroResurrectionLossesItemContext>();
        /// <summary>
        /// Written at the start of Set and read by the adders that follow it, so its value is only
        /// meaningful after HasLostLevel has run.
        /// </summary>
        private bool _hasLostLevel;


        protected override void Set()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                _hasLostLevel = HasLostLevel(user);
                AddLostExperience(user);
                AddLostCharacteristics(user);
                AddUnavailableItems(user);
                AddLostSkillPoints();
                AddLostSkills(user);
            }
        }


        private bool HasLostLevel(UserReadContext user)
        {
            // Without a level record for the current level, the method reports no lost level.
            HeroLevelInfo heroLevelInfo = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level);
            if (heroLevelInfo == null)
                return false;

            int requiredExperienceForCurrentLevel = heroLevelInfo.ExperiencePointsTotal;
            // Adds the lost experience back and compares the sum with the total needed for the
            // current level. With 1000 required, 900 now and 200 lost, 1100 ≥ 1000 gives true. A
            // null LostExperience makes the sum null, and the comparison then yields false.
            double? currentExperience = user.Hero.Experience + CurrentState.LostExperience;
            return currentExperience >= requiredExperienceForCurrentLevel;
        }


        private void AddLostExperience(UserReadContext user)
        {
            // A null or non-positive loss adds no lines, and this early return also skips the
            // lost-level line below.
            if ((CurrentState.LostExperience ?? 0) <= 0)
                return;

            ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                HeroResurrectionLossesItemContext.LossType.Experience,
                Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostExpirience", CurrentState.LostExperience)));

            if (_hasLostLevel)
            {
                ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                    HeroResurrectionLossesItemContext.LossType.Experience,
                    Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostLevel", user.Hero.Level)));
            }
        }


        private void AddLostCharacteristics(UserReadContext user)
        {
            if (!_hasLostLevel)
                return;

            // Compares the current level with the next one, reporting what the hero would have had
            // one level higher. For example, attack 12 now and 15 at the next level gives a line
            // of 3.
            TroopsTypeInfo troopsType = StaticData.GetObjectType((int)TroopsTypeId.HeroUnit1).TroopsInfo;
            TroopsLevelInfo currentLevelInfo = troopsType.GetLevelInfo<TroopsLevelInfo>(user.Hero.Level);
            HeroLevelInfo currentHeroLevelInfo = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level);
            TroopsLevelInfo nextLevelLevelInfo = troopsType.GetLevelInfo<TroopsLevelInfo>(user.Hero.Level + 1);
            HeroLevelInfo nextHeroLevelInfo = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level + 1);
            // If any of the four level records is missing, no characteristic lines are added.
            if (currentLevelInfo == null || currentHeroLevelInfo == null || nextLevelLevelInfo == null || nextHeroLevelInfo == null)
                return;

            double offenseDelta = nextLevelLevelInfo.BattleParameters.Attack - currentLevelInfo.BattleParameters.Attack;
            double defenseDelta = nextLevelLevelInfo.BattleParameters.GetAverageDefence() - currentLevelInfo.BattleParameters.GetAverageDefence();
            int squadSizeDelta = nextHeroLevelInfo.SquadSize - currentHeroLevelInfo.SquadSize;
            // Only positive differences produce a line, so unchanged stats are not listed.
            if (offenseDelta > 0)
            {
                ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                    HeroResurrectionLossesItemContext.LossType.Experience,
                    Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostOffense", offenseDelta)));
            }
            if (defenseDelta > 0)
            {
                ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                    HeroResurrectionLossesItemContext.LossType.Experience,
                    Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostDefense", defenseDelta)));
            }
            if (squadSizeDelta > 0)
            {
                ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                    HeroResurrectionLossesItemContext.LossType.Experience,
                    Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostSquadSize", squadSizeDelta)));
            }
        }


        private void AddUnavailableItems(UserReadContext user)
        {
            if (!_hasLostLevel)
                return;

            // A single line is added if at least one equipped item requires a higher level than
            // the current one.
            var anyItemIsUnavailable = user.Hero.GetEquipedItems().Any(item => item.Type.RequiredHeroLevel > user.Hero.Level);
            if (anyItemIsUnavailable)
            {
                ExperienceLosses.Add(new HeroResurrectionLossesItemContext(
                    HeroResurrectionLossesItemContext.LossType.Experience,
                    Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_unavailableItemsEquiped")));
            }
        }


        private void AddLostSkillPoints()
        {
            // A null or non-positive value adds nothing.
            if ((CurrentState.LostSkillPoints ?? 0) <= 0)
                return;

            SkillsLosses.Add(new HeroResurrectionLossesItemContext(
                HeroResurrectionLossesItemContext.LossType.SkillPoints,
                Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_lostSkillPoints", CurrentState.LostSkillPoints)));
        }


        private void AddLostSkills(UserReadContext user)
        {
            if (CurrentState.LostLevelsBySkillTypeId == null)
                return;

            // Keys are object type ids. Types without hero skill info are skipped.
            foreach (var pair in CurrentState.LostLevelsBySkillTypeId)
            {
                var sceneObjectType = StaticData.GetObjectType(pair.Key);
                if (sceneObjectType.HeroSkillInfo == null)
                    continue;

                // A skill that still has a level gets the skill-down text with the stored value. A
                // skill now at level 0 gets the text without a number.
                if (user.Hero.Skills.GetSkillLevel(pair.Key) != 0)
                {
                    SkillsLosses.Add(new HeroResurrectionLossesItemContext(
                        HeroResurrectionLossesItemContext.LossType.SkillPoints,
                        Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_skillDown", sceneObjectType.Name, pair.Value)));
                }
                else
                {
                    SkillsLosses.Add(new HeroResurrectionLossesItemContext(
                        HeroResurrectionLossesItemContext.LossType.SkillPoints,
                        Localizer.Instance.Localize("popups-hero_resurrectionLossesPopup_skillZero", sceneObjectType.Name)));
                }
            }
        }

        public void OnCloseClick()
        {
            // This popup closes with true, while the other popups here close with false.
            Close(true);
        }


        /// <summary>
        /// Filled from the resurrection command output by HeroResurrectionLossesViewerContext; any
        /// field may be null.
        /// </summary>
        public class State
        {
            public int? LostSkillPoints;
            public int? LostExperience;
            public Dictionary<int, int> LostLevelsBySkillTypeId;
        }
    }
}
