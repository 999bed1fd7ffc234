/*
 * Fills a troops panel view-model from a plain troop list, the two sides of a battle result, a
 * reinforcement result or a reconnaissance result. Each entry point converts its data to a
 * per-type map, splits it through SetRegularTroops into the six category sub-contexts, fills the
 * Hero sub-context and then either sets the empty message or clears IsEmpty. The filter, usage
 * type, owner type and shield flag are kept in fields and copied into every group's parameters by
 * GetTroopGroupIdParams. SetFilter therefore has to run before a Set method for its values to
 * reach the groups and the empty-text choice.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;
using System.Linq;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common.Contextes;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Controls
{
    public class TroopsContext : RefreshableContext
    {
        public readonly TroopsGroupIdContext Infantry = new TroopsGroupIdContext();
        public readonly TroopsGroupIdContext Armoured = new TroopsGroupIdContext();
        public readonly TroopsGroupIdContext Artillery = new TroopsGroupIdContext();
        public readonly TroopsGroupIdContext Aerospace = new TroopsGroupIdContext();
        public readonly TroopsGroupIdContext Robots = new TroopsGroupIdContext();
        public readonly TroopsGroupIdContext Missiles = new TroopsGroupIdContext();
        public readonly BattleReportHeroTroopContext Hero = new BattleReportHeroTroopContext();
        public readonly StringProperty EmptyText = new StringProperty();
        public readonly BoolProperty IsEmpty = new BoolProperty();

        /// <summary>
        /// Kind filter and usage type come only from SetFilter; the usage type also picks the empty
        /// text in Set.
        /// </summary>
        private TroopsKindId? _kindIdfilter;
        private TroopsUsageType _troopsUsageType;
        private TroopsOwnerType _ownerType;
        /// <summary>
        /// Assigned only by the two battle-result methods; while true, every regular group and the
        /// hero are hidden and the panel counts as empty.
        /// </summary>
        private bool _isProtectiveShieldActive;
        /// <summary>
        /// Recomputed by each battle-result side method from that side's regular losses and the
        /// hero squad losses.
        /// </summary>
        public bool HasLossesForHospital { get; private set; }

        /// <summary>
        /// The troops and bunker maps are keyed by type id; bunker counts are passed to each group
        /// and used to treat a sector whose troops are all in the bunker as empty.
        /// </summary>
        public void Set(UserReadContext user, Dictionary<int, long> troops, TroopsFilterCategories? filter, TroopsOwnerType ownerType, bool isIntelligence, Dictionary<int, long> bunkerTroops = null, BattleResult.HeroBattleInfo heroInfo = null, Troops heroSquadTroops = null)
        {
            _ownerType = ownerType;
            var allTroops = TroopsFilterHelper.ConvertTroopsList(troops, null, false);
            SetRegularTroops(user, allTroops, null, TroopMutationType.Forbidden, bunkerTroops);

            Hero.SetReinforcements(heroInfo, heroSquadTroops);

            var isTroopsInvisible = IsRegularTroopsInvisible(allTroops, bunkerTroops);
            // The empty message is shown only when no regular group shows anything and no hero is
            // visible either.
            if (isTroopsInvisible && !Hero.IsVisible.Value)
            {
                SetEmptyMessage(Localizer.Instance.Localize(TroopsInfoHelper.GetTroopslistEmptyText(_troopsUsageType, filter, isIntelligence)));
            }
            else
            {
                IsEmpty.Set(false);
            }
        }

        public void SetBattleResultFirstSide(UserReadContext user, BattleResult br, long messageId)
        {
            // The hero starts hidden, and the hero setup below may make it visible.
            Hero.IsVisible.Set(false);

            var troopsInitial = br.TroopsInitial;
            var troopLosses = br.TroopsLosses;
            // For this side, the shield counts only when the protected sector belongs to the
            // viewing user.
            _isProtectiveShieldActive = br.SectorUnderProtection && user.Id == br.SectorUserId;

            BattleResult.HeroBattleInfo heroInfo = null;
            if (!br.HeroBattleInfos.IsNullOrEmpty())
            {
                // Picks the hero entry of the viewing user, if there is one.
                heroInfo = br.HeroBattleInfos.FirstOrDefault((BattleResult.HeroBattleInfo info) => info.UserId == user.Id);
            }
            var heroInitialsTroops = br.HeroSquadTroopsInitial;
            var heroLostsTroops = br.HeroSquadTroopsLosses;
            var hasItemlLosses = br.BrokenItems != null && br.BrokenItems.Count > 0;
            int itemsDurabilityLoss = 0;
            if (br.LostDurabilityByItemObjectId != null)
            {
                // Adds up durability lost over all items, e.g. {101: 3, 102: 5} gives 8.
                itemsDurabilityLoss = br.LostDurabilityByItemObjectId.Sum((KeyValuePair<long, int> item) => 
                {
                    return item.Value;
                });
            }

            // Regular troops are shown only when at least one map exists, the initial map isn't
            // empty, and the losses aren't an empty map without any initial map. For example,
            // initial null with non-empty losses shows them, initial null with empty losses shows
            // nothing, and empty initial troops show nothing whatever the losses are.
            var shouldShowAnyRegularLosses = (troopsInitial != null || troopLosses != null) && !(troopsInitial != null && troopsInitial.IsEmpty) && !(troopLosses != null && troopLosses.IsEmpty && troopsInitial == null);
            var losses = shouldShowAnyRegularLosses
                ? TroopsFilterHelper.ConvertTroopsList(troopsInitial == null ? null : troopsInitial.CountByType, troopLosses == null ? null : troopLosses.CountByType, true)
                : null;
            SetRegularTroops(user, losses, null, TroopMutationType.Forbidden, null);

            Hero.SetFirstSide(user, br.HeroSquadTroopsInitial, br.HeroSquadTroopsLosses, heroInfo, hasItemlLosses, itemsDurabilityLoss, messageId);


            // The shield hides the hero even when SetFirstSide made it visible.
            if (_isProtectiveShieldActive)
            {
                Hero.IsVisible.Set(false);
            }

            var isHeroInvisisble = !Hero.IsVisible || _isProtectiveShieldActive;
            var isTroopsInvisisble = IsRegularTroopsInvisible(losses, null);
            if (isTroopsInvisisble && isHeroInvisisble)
            {
                SetEmptyMessage(TroopsInfoHelper.GetBattleResultEmptyText(troopsInitial, troopLosses, br.AttackerTroopsOrder == TroopsOrderId.Intelligence, _isProtectiveShieldActive, heroInitialsTroops, heroLostsTroops));
            }
            else
            {
                IsEmpty.Set(false);
            }

            // Hospital losses exist when regular losses hold more than robots alone, or when the
            // hero squad lost anything.
            HasLossesForHospital = (troopLosses != null && !troopLosses.IsEmpty && !TroopsInfoHelper.CheckTroopsIsOnlyRobots(troopLosses)) ||
                (br.HeroSquadTroopsLosses != null && !br.HeroSquadTroopsLosses.IsEmpty);
        }

        public void SetBattleResultSecondSide(UserReadContext user, BattleResult br)
        {
            Hero.IsVisible.Set(false);
            // This side is shielded when the protected sector belongs to someone other than the
            // viewing user.
            _isProtectiveShieldActive = br.SectorUnderProtection && user.Id != br.SectorUserId;

            var troopsInitial = br.OpponentTroopsInitial;
            var troopLosses = br.OpponentTroopsLosses;
            Dictionary<SceneObjectType, TroopsCount> losses = null;
            var shouldShowAnyRegularTroops = (troopsInitial != null || troopLosses != null) && !(troopsInitial != null && troopsInitial.IsEmpty) && !(troopLosses != null && troopLosses.IsEmpty && troopsInitial == null);
            if (shouldShowAnyRegularTroops)
            {
                losses = TroopsFilterHelper.ConvertTroopsList(troopsInitial == null ? null : troopsInitial.CountByType, troopLosses == null ? null : troopLosses.CountByType, true);
            }
            SetRegularTroops(user, losses, null, TroopMutationType.Forbidden, null);

            // SetHeroTroops may return without touching Hero, and in that case the reset at the
            // top keeps the hero hidden.
            SetHeroTroops(user, br);

            if (_isProtectiveShieldActive)
            {
                Hero.IsVisible.Set(false);
            }

            var isHeroInvisisble = !Hero.IsVisible || _isProtectiveShieldActive;
            var isTroopsInvisisble = IsRegularTroopsInvisible(losses, null);
            if (isTroopsInvisisble && isHeroInvisisble)
            {
                SetEmptyMessage(TroopsInfoHelper.GetBattleResultEmptyText(troopsInitial, troopLosses, br.AttackerTroopsOrder == TroopsOrderId.Intelligence, _isProtectiveShieldActive, br.OpponentTroopsInitial, br.OpponentTroopsLosses));
            }
            else
            {
                IsEmpty.Set(false);
            }

            HasLossesForHospital = (troopLosses != null && !troopLosses.IsEmpty && !TroopsInfoHelper.CheckTroopsIsOnlyRobots(troopLosses)) ||
                (br.HeroSquadTroopsLosses != null && !br.HeroSquadTroopsLosses.IsEmpty);
        }

        /// <summary>
        /// Chooses which opponent heroes to show. When the viewer didn't attack, only the
        /// attacker's hero is shown. When the viewer attacked, every hero that isn't the attacker's
        /// is shown. One of those heroes is made the main hero if it belongs to the defender of a
        /// reinforcement or liberation order, or to the owner of a user sector.
        /// </summary>
        private void SetHeroTroops(UserReadContext user, BattleResult br)
        {
            if (br.HeroBattleInfos.IsNullOrEmpty())
            {
                return;
            }

            var isOpponentAttacker = br.AttackerUserId != user.Id;
            if (isOpponentAttacker)
            {
                if (br.HeroBattleInfos.IsNullOrEmpty())
                {
                    return;
                }

                var heroInfo = br.HeroBattleInfos.FirstOrDefault((BattleResult.HeroBattleInfo info) => info.UserId == br.AttackerUserId);
                if (heroInfo == null)
                {
                    return;
                }

                Hero.SetOneHero(heroInfo, true);
            }
            else
            {
                // A sector owned by a user needs a non-negative owner id; the check for a
                // reinforcement order comes first, so it wins over the sector owner.
                var isSector = br.SectorTypeId == MapObjectTypeId.User && br.SectorUserId >= 0;
                var isReinforcement = br.AttackerTroopsOrder == TroopsOrderId.Reinforcement || br.AttackerTroopsOrder == TroopsOrderId.Liberation;
                // The value -1 means there is no main hero, and the whole list then goes to
                // SetMultipleHeroes.
                long mainHeroId = -1;
                if (isReinforcement)
                {
                    mainHeroId = br.DefenderUserId;
                }
                else if (isSector)
                {
                    mainHeroId = br.SectorUserId;
                }

                var heroInfos = br.HeroBattleInfos.Where((BattleResult.HeroBattleInfo info) => info.UserId != br.AttackerUserId).ToList();

                var mainHeroInfo = mainHeroId < 0 ? null : heroInfos.FirstOrDefault((BattleResult.HeroBattleInfo info) => info.UserId == mainHeroId);
                if (mainHeroInfo != null)
                {
                    heroInfos.Remove(mainHeroInfo);

                    // Combining is skipped only for a user sector reached without a reinforcement
                    // order. A plain sector attack gives false, and a reinforcement gives true.
                    var needCombineWithMySquadHero = !isSector || isReinforcement;
                    Hero.SetMainHeroAndReinforcementHeroes(mainHeroInfo, heroInfos, needCombineWithMySquadHero);
                }
                else
                {
                    Hero.SetMultipleHeroes(heroInfos);
                }
            }
        }

        public void SetReinforcementBattleResult(UserReadContext user, Troops ordinaryTroops, Troops heroSquadTroops, BattleResult.HeroBattleInfo heroInfo)
        {
            // A reinforcement result is shown as foreign troops with no filter, no intelligence
            // flag and no bunker.
            Set(user, ordinaryTroops == null ? null : ordinaryTroops.CountByType, null, TroopsOwnerType.Foreign, false, null, heroInfo, heroSquadTroops);
        }

        public void SetIntelligenceBattleResult(UserReadContext user, BattleResult br, long reconnedSectorOwnerId, bool needCombineHeroes)
        {
            // Reconnaissance troops always count as foreign, and no losses are merged in.
            _ownerType = TroopsOwnerType.Foreign;
            var troops = TroopsFilterHelper.ConvertTroopsList(br.IntelligenceResult.Troops == null ? null : br.IntelligenceResult.Troops.CountByType, null, false);
            SetRegularTroops(user, troops, null, TroopMutationType.Forbidden, null);

            var isTroopsInvisible = IsRegularTroopsInvisible(troops, null);
            Hero.SetRecon(reconnedSectorOwnerId, br.IntelligenceResult.HeroInfo, needCombineHeroes);
            // If troops remain or a hero is visible, IsEmpty isn't changed here.
            if (isTroopsInvisible && !Hero.IsVisible.Value)
            {
                SetEmptyMessage(Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_no_losses"));
            }
        }

        /// <summary>
        /// Operator precedence makes this three alternatives: all six groups hidden, no troops
        /// outside the bunker, or an active shield.
        /// </summary>
        private bool IsRegularTroopsInvisible(Dictionary<SceneObjectType, TroopsCount> regularTroops, IDictionary<int, long> bunkerTroops)
        {
            return !Infantry.IsVisible && !Armoured.IsVisible && !Artillery.IsVisible && !Aerospace.IsVisible && !Robots.IsVisible && !Missiles.IsVisible
                || CheckIfSectorIsEmpty(regularTroops, bunkerTroops) || _isProtectiveShieldActive;
        }

        /// <summary>
        /// Splits the map by category and hands each group context its own slice. Robots and
        /// missiles are set only when no emitter level is given, and every caller here passes null.
        /// </summary>
        private void SetRegularTroops(UserReadContext user, Dictionary<SceneObjectType, TroopsCount> value, int? emitterLevel, TroopMutationType troopMutationType, Dictionary<int, long> bunkerTroops)
        {
            Dictionary<SceneObjectType, TroopsCount> infantry;
            Dictionary<SceneObjectType, TroopsCount> armoured;
            Dictionary<SceneObjectType, TroopsCount> artillery;
            Dictionary<SceneObjectType, TroopsCount> aerospace;
            Dictionary<SceneObjectType, TroopsCount> robots;
            Dictionary<SceneObjectType, TroopsCount> missiles;
            TroopsSortingHelper.FillTroopsGroops(value, out infantry, out armoured, out artillery, out aerospace, out robots, out missiles);
            Infantry.Set(user, GetTroopGroupIdParams(infantry, TroopsGroupId.Infantry, emitterLevel, troopMutationType, bunkerTroops));
            Armoured.Set(user, GetTroopGroupIdParams(armoured, TroopsGroupId.Armoured, emitterLevel, troopMutationType, bunkerTroops));
            Artillery.Set(user, GetTroopGroupIdParams(artillery, TroopsGroupId.Artillery, emitterLevel, troopMutationType, bunkerTroops));
            Aerospace.Set(user, GetTroopGroupIdParams(aerospace, TroopsGroupId.Aerospace, emitterLevel, troopMutationType, bunkerTroops));

            if (emitterLevel == null)
            {
                Robots.Set(user, GetTroopGroupIdParams(robots, TroopsGroupId.Robots, null, TroopMutationType.Forbidden, bunkerTroops));
                Missiles.Set(user, GetTroopGroupIdParams(missiles, TroopsGroupId.Missile, null, TroopMutationType.Forbidden, bunkerTroops));
            }

            // Groups are filled first and then hidden, so their data is still set even though the
            // shield hides them.
            if (_isProtectiveShieldActive)
            {
                Infantry.IsVisible.Set(false);
                Armoured.IsVisible.Set(false);
                Artillery.IsVisible.Set(false);
                Aerospace.IsVisible.Set(false);
                if (emitterLevel == null)
                {
                    Robots.IsVisible.Set(false);
                    Missiles.IsVisible.Set(false);
                }
            }
        }

        /// <summary>
        /// Both properties are set together, so the text always matches an empty state.
        /// </summary>
        private void SetEmptyMessage(string message)
        {
            IsEmpty.Set(true);
            EmptyText.Set(message);
        }

        /// <summary>
        /// Returns true when there are no troops, or when every type's count matches the bunker
        /// count for the same id. The count used is TotalCount, or LooseCount when TotalCount is
        /// null. For example, {type 5: 10} with bunker {5: 10} is empty, but with bunker {5: 8} it
        /// is not.
        /// </summary>
        private static bool CheckIfSectorIsEmpty(Dictionary<SceneObjectType, TroopsCount> all, IDictionary<int, long> bunkerTroops)
        {
            if (all == null || !all.Any())
            {
                return true;
            }

            // When this is reached the map has entries, so this returns false.
            if (bunkerTroops == null)
            {
                return !all.Any();
            }

            foreach (var pair in all)
            {
                if (bunkerTroops.ContainsKey(pair.Key.Id) && bunkerTroops[pair.Key.Id] == (pair.Value.TotalCount ?? pair.Value.LooseCount))
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Each call builds a new Params object from the current field values, so fields changed
        /// later don't affect groups that are already set.
        /// </summary>
        private TroopsGroupIdContext.Params GetTroopGroupIdParams(Dictionary<SceneObjectType, TroopsCount> troops, TroopsGroupId groupId, int? emitterLevel, TroopMutationType troopMutationType, Dictionary<int, long> bunkerTroops)
        {
            return new TroopsGroupIdContext.Params
            {
                Troops = troops,
                GroupId = groupId,
                FilterKindId = _kindIdfilter,
                TroopsUsageType = _troopsUsageType,
                TroopsOwnerType = _ownerType,
                EmitterLevel = emitterLevel,
                TroopMutationType = troopMutationType,
                BunkerTroops = bunkerTroops
            };
        }

        /// <summary>
        /// Only stores the values; they apply on the next Set call.
        /// </summary>
        public void SetFilter(TroopsKindId? kind, TroopsUsageType troopsUsageType)
        {
            _kindIdfilter = kind;
            _troopsUsageType = troopsUsageType;
        }
    }
}
