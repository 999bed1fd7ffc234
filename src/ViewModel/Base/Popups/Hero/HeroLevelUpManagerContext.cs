/*
 * Watches the hero's level and opens the level-up alert when it rises. Refresh compares the
 * remembered level with the current one first and only then stores the current one. Because of
 * that order, the first refresh after construction only records a baseline and opens nothing. The
 * alert state is built from the differences between the old and new level records in static data:
 * attack, average defence, squad size and energy capacity. It also carries the skill points summed
 * over every level gained and a flag for equipment that unlocks at the new level.
 */
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroLevelUpManagerContext : RefreshableContext
    {
        /// <summary>
        /// Null until the first refresh, so the first level seen becomes the baseline rather than
        /// being treated as a level-up.
        /// </summary>
        private int? _localLevel;

        public HeroLevelUpManagerContext()
        {
            _localLevel = null;
        }


        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Hero.OnLevelChanged);
        }


        protected override void Refresh(UserReadContext user)
        {
            // The check must run before the stored level is overwritten. Otherwise the comparison
            // would always see equal levels and never open the popup.
            TryShowPopup(user);
            _localLevel = user.Hero.Level;
        }


        private void TryShowPopup(UserReadContext user)
        {
            // Only a strict rise opens the alert. With a stored 4 and a current 5 it opens; with a
            // current 3 nothing opens, but Refresh still lowers the baseline to 3.
            if (_localLevel.HasValue && _localLevel < user.Hero.Level)
            {
                AppViewModel.Alerts.Open(
                    PopupType.HeroLevelUpPopup,
                    MakePopupState(user));
            }
        }


        private Assets.ViewModel.Base.Popups.Hero.HeroLevelUpContext.State MakePopupState(UserReadContext user)
        {
            if (!_localLevel.HasValue)
                return null;

            // Both level records come from indexer lookups keyed by level, and the null check
            // below guards only these two.
            HeroLevelInfo oldLevelInfo = StaticData.Current.HeroData.HeroLevelInfoByLevel[_localLevel.Value];
            HeroLevelInfo newLevelInfo = StaticData.Current.HeroData.HeroLevelInfoByLevel[user.Hero.Level];
            TroopsTypeInfo troopsType = StaticData.GetObjectType((int)TroopsTypeId.HeroUnit1).TroopsInfo;
            TroopsLevelInfo levelInfo = troopsType.GetLevelInfo<TroopsLevelInfo>(user.Hero.Level);
            TroopsLevelInfo previousLevelInfo = troopsType.GetLevelInfo<TroopsLevelInfo>(_localLevel.Value);
            if (newLevelInfo == null || oldLevelInfo == null)
                return null;

            // Only items whose required level equals the new level exactly are counted. In a jump
            // from 3 to 5, an item requiring level 4 does not set the flag.
            bool isNewEquipmentAvailable = StaticData.Current.HeroData.HeroItems.Any(type => type.RequiredHeroLevel == user.Hero.Level);

            Assets.ViewModel.Base.Popups.Hero.HeroLevelUpContext.State state = new HeroLevelUpContext.State
            {
                AttackDelta = levelInfo.BattleParameters.Attack - previousLevelInfo.BattleParameters.Attack,
                DefenseDelta = levelInfo.BattleParameters.GetAverageDefence() - previousLevelInfo.BattleParameters.GetAverageDefence(),
                SquadSize = newLevelInfo.SquadSize - oldLevelInfo.SquadSize,
                EnergyDelta = newLevelInfo.EnergyCapacityLimit - oldLevelInfo.EnergyCapacityLimit,
                SkillPoints =
                    StaticData.Current.HeroData.HeroLevelInfoByLevel.Values
                           .Where(lvlInfo => lvlInfo.Level > oldLevelInfo.Level && lvlInfo.Level <= newLevelInfo.Level)
                           .Sum(lvlInfo => lvlInfo.SkillPoints),
                Level = user.Hero.Level,
                IsNewEquipmentAvailable = isNewEquipmentAvailable
            };
            return state;
        }
    }
}
