/*
 * Base for objects that fill a BoostContext popup for one boost target and keep it current.
 * UpdateContext runs a fixed order: general flags from BoostType, then subclass-specific
 * properties, then the time-dependent data, then the list of boost items built from static item
 * data and the user's inventory. UpdateDynamicData can also be called on its own. It closes the
 * popup once the construction info is null or its remaining time is missing or under one second,
 * and otherwise refreshes the develop time, boost cost and free-boost state. Subclasses set
 * BoostType and override the hooks for construction info, cost, specific properties and the item
 * context type.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public abstract class BoostUpdater : IBoostUpdater
    {
        #region Fields

        protected BoostUpdater(BoostContext context)
        {
            Context = context;
            // BoostType starts as None, so a subclass must set it before UpdateContext for the
            // format and the item list to use its kind.
            BoostType = BoostTypeId.None;
        }

        protected BoostContext Context { get; private set; }
        protected BoostTypeId BoostType { get; set; }

        /// <summary>
        /// BoostCost is null until UpdateBoostProperties assigns it, and UpdateFreeBoost reads it
        /// only after that assignment.
        /// </summary>
        protected Resources BoostCost { get; set; }

        #endregion

        #region Updating

        public virtual void Subscribe(UserReadContext user)
        {
        }

        public void UpdateContext(UserReadContext user)
        {
            UpdateGeneralProperties();
            // This runs after the general defaults, so anything it sets on the same properties
            // replaces them.
            UpdateSpecificProperties(user);
            UpdateDynamicData(user);
            FillBoostList(user);
        }

        public void UpdateDynamicData(UserReadContext user)
        {
            // Once the popup is closed, the cost and free-boost refresh is skipped.
            if (UpdateDevelopTimeAndCloseIfNeeded(user))
            {
                return;
            }

            UpdateBoostProperties(user);
        }

        public virtual void ExecuteCmdIfNeeded()
        {
        }

        public virtual Resources GetBoostCost(UserReadContext user)
        {
            return new Resources();
        }

        #endregion

        #region Update Methods

        protected virtual void UpdateSpecificProperties(UserReadContext user)
        {
            // The default gives StartValue 0 and LeftTime the seconds of TimeSpan.MaxValue as a
            // float.
            UpdateStartValueAndLeftTime(0, TimeSpan.MaxValue);
        }

        protected virtual void UpdateFreeBoost(UserReadContext user)
        {
            // The boost counts as free when the gold cost is under 0.01 in absolute value; for
            // example, 0.004 is free and 0.02 is not.
            Context.FreeBoost.Set(Math.Abs(BoostCost.GoldMoney) < 0.01);

            if (Context.FreeBoost)
            {
                Context.FreeBoostComing.Set(false);
            }
        }

        protected virtual bool UpdateDevelopTimeAndCloseIfNeeded(UserReadContext user)
        {
            var ci = GetConstructionInfo(user);

            if (ci != null)
            {
                var leftTime = ci.GetLeftTime(user);

                if (leftTime.HasValue)
                {
                    // A null info, a null left time or under one second left all fall through to
                    // closing the popup and returning true.
                    if (leftTime.Value.TotalSeconds >= 1)
                    {
                        Context.DevelopTime.Set(leftTime.Value.GetDateTimeString(DateFormatModes.Short, false, false, false));
                        return false;
                    }
                }
            }

            Context.ClosePopup();
            return true;
        }

        #endregion

        #region Construction Item Comparison

        protected virtual bool CheckProgressAndOpenPreviousIfNeeded(UserReadContext user)
        {
            return false;
        }

        protected virtual ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
        {
            return new ConstructionViewModelInfo();
        }

        #endregion

        #region Utils

        protected virtual BoostItemContext CreateBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            return new BoostItemContext(user, itemType, count, boostTypeId, price);
        }

        /// <summary>
        /// If either value is null, both properties stay unchanged. Progress is a percent scaled to
        /// a fraction, so 45 becomes 0.45.
        /// </summary>
        protected void UpdateStartValueAndLeftTime(int? progress, TimeSpan? leftTime)
        {
            if (!progress.HasValue || !leftTime.HasValue)
            {
                return;
            }

            Context.StartValue.Set((float)progress.Value / 100);
            Context.LeftTime.Set((float)leftTime.Value.TotalSeconds);
        }

        #endregion

        #region Private Methods

        private void UpdateGeneralProperties()
        {
            Context.BoostType.Set(GetBoostFormat(BoostType));
            Context.IsOrder.Set(false);
            Context.IsQueue.Set(false);
            Context.FreeBoostComing.Set(false);
            Context.ShowDuration.Set(true);
            Context.ShowAvailableBoosters.Set(true);
        }

        private void UpdateBoostProperties(UserReadContext user)
        {
            BoostCost = GetBoostCost(user);

            // The displayed free-boost wait is the construction's left time minus five minutes
            // (see GetBoostLeftTime).
            Context.FreeBoostLeftTime.Set(GetBoostLeftTime(user, GetConstructionInfo(user)).GetDateTimeString(DateFormatModes.Full, false, false, false));
            // The cast drops the fraction, so a cost of 12.9 gold shows 12.
            Context.BoostCost.Set((long)BoostCost.GoldMoney);

            UpdateFreeBoost(user);
        }

        private static BoostContext.BoostFormat GetBoostFormat(BoostTypeId typeId)
        {
            switch (typeId)
            {
                case BoostTypeId.TroopsMovingBack:
                    return BoostContext.BoostFormat.Queue;
                case BoostTypeId.TroopsMovingForward:
                    return BoostContext.BoostFormat.Unit;
                case BoostTypeId.ResourcesTitanite:
                case BoostTypeId.ResourcesUranium:
                case BoostTypeId.ResourcesMoney:
                case BoostTypeId.ResourcesSilver:
                    return BoostContext.BoostFormat.Production;
                case BoostTypeId.InstantBuilding:
                case BoostTypeId.InstantTechnology:
                case BoostTypeId.InstantTroopsOrder:
                    return BoostContext.BoostFormat.Order;
                case BoostTypeId.InstantBiochips:
                    return BoostContext.BoostFormat.BiochipsConversion;
                case BoostTypeId.InstantCraftOrder:
                    return BoostContext.BoostFormat.HeroItemCrafting;
                default:
                    return BoostContext.BoostFormat.None;
            }
        }

        private void FillBoostList(UserReadContext user)
        {
            // Only static items of the kind mapped from the current BoostType are considered.
            var itemKind = BoostType.ToItemKindId();

            var allBoosts = StaticData.Current.ItemsData.Items
                .Where(itemType => itemType.KindId == itemKind)
                .Select(itemType => new {Type = itemType, Count = user.Items.GetItemsCount(itemType.Id)}).ToList();

            // With no construction info, Context.Boosts is not set, so the previous list stays.
            var ci = GetConstructionInfo(user);
            if (ci == null)
            {
                return;
            }

            var leftTime = ci.GetLeftTime(user);
            // With no left time, timeSeconds is 0, so every unowned BoostData item counts as
            // longer than the time left.
            var timeSeconds = leftTime.HasValue ? leftTime.Value.TotalSeconds : 0;

            var result = new List<BoostItemContext>();
            var hasNotNull = false;

            foreach (var item in allBoosts)
            {
                // Items that are not for sale and that the user does not own are skipped.
                if (item.Type.SaleableInfo == null && item.Count == 0)
                {
                    continue;
                }

                var hasEffect = item.Type.StatEffects != null && item.Type.StatEffects.Count > 0;

                // This matches the acceptance rule in BoostItemContext.Init, so every listed item
                // also gets its properties filled.
                if ((item.Type.BoostData == null &&
                     item.Type.ResourcesBoostData == null &&
                     (hasEffect == false ||
                      item.Type.StatEffects.Any(
                          effect => effect.Stat != EntityStatKindId.SectorMiningSilver &&
                                    effect.Stat != EntityStatKindId.SectorMiningTitanite &&
                                    effect.Stat != EntityStatKindId.SectorMiningUranium &&
                                    effect.Stat != EntityStatKindId.SectorMiningMoney))))
                {
                    continue;
                }

                // Of the unowned BoostData items lasting longer than the remaining time, only the
                // first in static order is kept. For example, with 600 s left, unowned 900 s and
                // 3600 s boosts keep only whichever comes first.
                if (item.Type.BoostData != null && item.Count == 0 && item.Type.BoostData.TimeSeconds > timeSeconds)
                {
                    if (hasNotNull == false)
                    {
                        hasNotNull = true;
                    }
                    else
                    {
                        continue;
                    }
                }

                if (item.Type.ResourcesBoostData != null || hasEffect)
                {
                    // A resource or effect item needs a mining boost type that matches either its
                    // item id, or, if the user owns the item, its effect type's resource.
                    var rmbType = StaticData.Current.ResourceMiningBoostTypes.FirstOrDefault(
                        rmb => rmb.ItemId == item.Type.Id ||
                               (user.Items.HasItem(item.Type.Id) &&
                                ((rmb.BoostTypeId == BoostTypeId.ResourcesTitanite &&
                                  item.Type.EffectTypeId == ItemEffectTypeId.ResourcesBoostTitanite) ||
                                 (rmb.BoostTypeId == BoostTypeId.ResourcesUranium &&
                                  item.Type.EffectTypeId == ItemEffectTypeId.ResourcesBoostUranium) ||
                                 (rmb.BoostTypeId == BoostTypeId.ResourcesMoney &&
                                  item.Type.EffectTypeId == ItemEffectTypeId.ResourcesBoostMoney) ||
                                 (rmb.BoostTypeId == BoostTypeId.ResourcesSilver &&
                                  item.Type.EffectTypeId == ItemEffectTypeId.ResourcesBoostSilver))));

                    if (rmbType == null)
                    {
                        continue;
                    }

                    // A resource-boost item is dropped when its amount of the current BoostType's
                    // resource is below 1. For non-resource BoostTypes this check never drops
                    // anything.
                    if (item.Type.ResourcesBoostData != null && (BoostType == BoostTypeId.ResourcesUranium && item.Type.ResourcesBoostData.Resources.Uranium < 1f ||
                        BoostType == BoostTypeId.ResourcesTitanite && item.Type.ResourcesBoostData.Resources.Titanite < 1f ||
                        BoostType == BoostTypeId.ResourcesMoney && item.Type.ResourcesBoostData.Resources.Money < 1d ||
                        BoostType == BoostTypeId.ResourcesSilver && item.Type.ResourcesBoostData.Resources.Silver < 1d))
                    {
                        continue;
                    }

                    var statEffects = item.Type.StatEffects;

                    // Items with stat effects must have exactly one. For a resource BoostType,
                    // that effect must be the mining stat of the same resource.
                    if (statEffects != null && (statEffects.Count != 1 ||
                        BoostType == BoostTypeId.ResourcesUranium && statEffects[0].Stat != EntityStatKindId.SectorMiningUranium ||
                        BoostType == BoostTypeId.ResourcesTitanite && statEffects[0].Stat != EntityStatKindId.SectorMiningTitanite ||
                        BoostType == BoostTypeId.ResourcesMoney && statEffects[0].Stat != EntityStatKindId.SectorMiningMoney ||
                        BoostType == BoostTypeId.ResourcesSilver && statEffects[0].Stat != EntityStatKindId.SectorMiningSilver))
                    {
                        continue;
                    }
                }

                result.Add(CreateBoostItemContext(user, item.Type, item.Count, BoostType, user.Shop.GetItemPrice(item.Type)));
            }

            // Sorted by AccelerationSeconds, descending, so a 3600 s boost comes before a 900 s
            // one and resource items (0) come last. List.Sort is not stable, so equal values may
            // change order.
            result.Sort((context1, context2) => context2.AccelerationSeconds.CompareTo(context1.AccelerationSeconds));

            HackForWizardStep_CreateHeroItem(user, result);

            Context.Boosts.Set(result);
        }

        /// <summary>
        /// Until the CreateHeroItem tutorial step is complete, the first item whose ItemIdForWizard
        /// is 306 is moved to the front after sorting, and the other items keep their order.
        /// </summary>
        private static void HackForWizardStep_CreateHeroItem(UserReadContext user, List<BoostItemContext> items)
        {
            if (user.Experience.IsTutorialCompleted(UserTutorialId.CreateHeroItem))
            {
                return;
            }

            int index = items.FindIndex(context => context.ItemIdForWizard == 306);

            if (index < 0)
            {
                return;
            }

            var item = items[index];
            items.RemoveAt(index);
            items.Insert(0, item);
        }

        private static TimeSpan GetBoostLeftTime(UserReadContext user, ConstructionViewModelInfo ci)
        {
            if (ci != null)
            {
                var leftTime = ci.GetLeftTime(user);

                if (leftTime.HasValue)
                {
                    // Five minutes are subtracted, so with three minutes left the result is
                    // negative two minutes, and without info or left time it is zero.
                    TimeSpan giftTime = TimeSpan.FromMinutes(5);
                    return leftTime.Value - giftTime;
                }
            }

            return TimeSpan.Zero;
        }

        #endregion
    }
}
