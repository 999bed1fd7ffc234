/*
 * Fills the hero level-up popup from the values in State. It shows a localized level label, attack
 * and defense gains rounded to whole numbers, the squad size with a localized units suffix, the
 * energy gain, the skill points, and whether new equipment is available. ClosePopup closes it
 * through the base popup's Close.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroLevelUpContext : PopupContext<HeroLevelUpContext.State>
    {
        public class State
        {
            /// <summary>
            /// The State fields are shown as passed. Only AttackDelta and DefenseDelta are
            /// converted, from double to a rounded int.
            /// </summary>
            public int Level;
            public double AttackDelta;
            public double DefenseDelta;
            public int SquadSize;
            public int EnergyDelta;
            public int SkillPoints;
            public bool IsNewEquipmentAvailable;
        }

        public readonly StringProperty Level = new StringProperty();
        public readonly IntProperty Attack = new IntProperty();
        public readonly IntProperty Defense = new IntProperty();
        public readonly IntProperty SquadSize = new IntProperty();
        public readonly StringProperty SquadSizePostfix = new StringProperty();
        public readonly IntProperty Energy = new IntProperty();
        public readonly IntProperty SkillPoints = new IntProperty();
        public readonly BoolProperty IsNewEquipmentAvailable = new BoolProperty();

        public HeroLevelUpContext()
        {
        }

        protected override void Set()
        {
            // Produces the localized label, a space, then the level number, e.g. label followed by
            // 7.
            Level.Set(string.Format("{0} {1}", Localizer.Instance.Localize("forms-formLevelUp_level"), CurrentState.Level));
            // Deltas are narrowed to float and rounded by Mathf.RoundToInt, which sends halves to
            // the even integer: 2.5 shows 2, 3.5 shows 4 and 1.4 shows 1.
            int attackDelta = Mathf.RoundToInt((float) CurrentState.AttackDelta);
            int defenceDelta = Mathf.RoundToInt((float) CurrentState.DefenseDelta);
            Attack.Set(attackDelta);
            Defense.Set(defenceDelta);
            SquadSize.Set(CurrentState.SquadSize);
            // The suffix is a fixed localized word, not formatted with the count, so it reads the
            // same for any squad size.
            SquadSizePostfix.Set(Localizer.Instance.Localize("popups-hero_heroCharacteristicsPopup_units"));
            Energy.Set(CurrentState.EnergyDelta);
            SkillPoints.Set(CurrentState.SkillPoints);
            IsNewEquipmentAvailable.Set(CurrentState.IsNewEquipmentAvailable);
        }

        public void ClosePopup()
        {
            Close(true);
        }
    }
}
