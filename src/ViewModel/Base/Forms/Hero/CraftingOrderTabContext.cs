/*
 * Presents the hero's current craft order as bindable properties: whether an order exists, the
 * recipe's target item with its name, image, kind and required level, per-grade probabilities, and
 * a running countdown with progress. Refresh fills the info block and then the progress state.
 * While construction runs, the normalized-time subscription re-runs only the progress part, and
 * that part switches the subscription off once no time remains. The take, cancel and boost
 * handlers send commands and mark the context dirty when they finish, so the next refresh redraws
 * from the updated order.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class CraftingOrderTabContext : RefreshableContext
    {
        /// <summary>
        /// Passed as the object id both when asking the shop for the instant craft boost price and
        /// when buying that boost, so both calls use the same id.
        /// </summary>
        public static readonly long MeaninglessMagicId = 666;

        public readonly BoolProperty CraftOrderIsEmpty = new BoolProperty();
        public readonly BoolProperty IsInProgress = new BoolProperty();
        public readonly StringProperty CraftItemSprite = new StringProperty();
        public readonly StringProperty CraftItemName = new StringProperty();
        public readonly StringProperty CraftItemKindName = new StringProperty();
        public readonly StringProperty MinHeroLevel = new StringProperty();
        public readonly Collection<CraftProbabilityItemContext> ProbabilityItems = new Collection<CraftProbabilityItemContext>();
        public readonly FloatProperty WorkProgress = new FloatProperty();
        public readonly FloatProperty ConstructionLeftSeconds = new FloatProperty();
        public readonly StringProperty DurationText = new StringProperty();
        public readonly BoolProperty CancelVisibility = new BoolProperty();
        public readonly BoolProperty FreeBoostAvailable = new BoolProperty();
        /// <summary>
        /// Set from the last recipe that was filled in and handed to the received-item popup; it
        /// keeps its value when the recipe lookup fails.
        /// </summary>
        private bool _isWeapon = true;

        protected override void Subscribe(UserReadContext user)
        {
            // Turns on the normalized-time ticks that drive RefreshOnNormalized;
            // RefreshProgressBarState turns them off again when no timer is running.
            Subscriber.EnableOnNormalized(user);
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            // Only the progress values are recomputed on each tick; the item info block is left as
            // the last full Refresh set it.
            RefreshProgressBarState(user.Hero.CurrentCraftOrder, user);
        }

        protected override void Refresh(UserReadContext user)
        {
            var order = user.Hero.CurrentCraftOrder;
            CraftOrderIsEmpty.Set(order == null);
            FillInfoBlock(order);
            RefreshProgressBarState(order, user);
        }

        private void RefreshProgressBarState(CraftOrder order, UserReadContext user)
        {
            // Both start and finish times are needed to compute a fraction; without them the order
            // is treated as not in progress.
            if (order != null &&
                order.ConstructionFinishTime.HasValue &&
                order.ConstructionStartTime.HasValue)
            {
                var remainingTime = order.ConstructionFinishTime.Value - UserReadContext.Current.Normalization.Time;
                if (remainingTime.TotalSeconds > 0)
                {
                    IsInProgress.Set(true);
                    var totalBuildTime = (order.ConstructionFinishTime.Value - order.ConstructionStartTime.Value).TotalSeconds;
                    DurationText.Set(DateFormatHelper.GetDateTimeString(remainingTime, DateFormatModes.Full, false, false, false));
                    // Example: a 100-second build with 25 seconds left gives 1 - 25/100 = 0.75.
                    WorkProgress.Set((float)(1 - remainingTime.TotalSeconds / totalBuildTime));
                    ConstructionLeftSeconds.Set((float)(order.ConstructionFinishTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds);
                    // Cancel is offered only during the first 60 seconds after the start: 59
                    // seconds in gives true, 60 gives false.
                    CancelVisibility.Set(((AppModel.ServerTime.UtcNow - order.ConstructionStartTime.Value).TotalSeconds < 60)); // Hardcoded cancelation on 60 seconds

                    var boostCost = user.Shop.GetInstantObjectPrice(BoostTypeId.InstantCraftOrder, MeaninglessMagicId);
                    // With no price from the shop, FreeBoostAvailable keeps whatever value it had
                    // before.
                    if (boostCost == null) return;

                    // The boost counts as free when the gold price, truncated to int, is 0.
                    FreeBoostAvailable.Set((int)boostCost.GoldMoney == 0);
                    return;
                }
            }
            // Reached when there is no order, a time is missing or the finish time has passed;
            // ticks then stop until Subscribe enables them again.
            IsInProgress.Set(false);
            Subscriber.DisableOnNormalized(); // timer is off, disable
        }

        private void FillInfoBlock(CraftOrder order)
        {
            // Each failed lookup stops filling early, so properties not reached keep their earlier
            // values.
            if (order == null)
                return;
            var recipe = StaticData.Current.HeroData.GetRecipe(order.RecipeId);
            if (recipe == null)
                return;
            _isWeapon = (recipe.AffectedItemKind == HeroItemKindId.Weapon);

            var applicableItemType = StaticData.Current.HeroData.GetHeroItem(recipe.ApplicableToItemId);
            if (applicableItemType == null)
                return;
            CraftItemName.Set(applicableItemType.Name);
            // we always take Grade 0 image. Here we don't need other grade(Set of grades always contains grade 0) 
            CraftItemSprite.Set(applicableItemType.GradeInfos[0].ImageUrl);
            MinHeroLevel.Set(Localizer.Instance.Localize("forms-hero_heroItemMinHeroLevel", applicableItemType.RequiredHeroLevel));
            StaticHeroData.HeroItemKindGraphicsInfo itemKind;
            StaticData.Current.HeroData.HeroItemKindGraphicsById.TryGetValue(recipe.AffectedItemKind, out itemKind);
            if (itemKind == null)
                return;
            CraftItemKindName.Set(itemKind.Name);

            // Emptied before rebuilding so entries from an earlier order are never mixed with the
            // new ones.
            ProbabilityItems.Set(null);
            var materialIds = new List<int>();
            // Flattens the selected material ids of every material type into one list, in the
            // dictionary's enumeration order.
            for (int i = 0; i < order.SelectedMaterialGradesByType.Count; ++i)
            {
                var materialByColorIds = order.SelectedMaterialGradesByType.ElementAt(i).Value;
                for (int j = 0; j < materialByColorIds.Count; ++j)
                {
                    materialIds.Add(materialByColorIds[j]);
                }
            }
            // Probabilities are computed only when exactly four material ids are selected; any
            // other count yields a zero for each grade.
            var percentages = materialIds.Count == 4 
                ? CraftProbabilitiesHelper.CalcCraftProbabilities(materialIds, 0)  // because we don't need percents until we got 1 grade of each material type
                : Enumerable.Repeat(0d, StaticHeroData.GradesCount).ToList();
            // One entry per grade index, pairing index i with percentages[i].
            for (int i = 0; i < StaticHeroData.GradesCount; ++i)
            {
                ProbabilityItems.Add(new CraftProbabilityItemContext(i, percentages[i]));
            }
        }

        /// <summary>
        /// On success, builds a reward notification of the item name with count 1 plus hero
        /// experience only if the hero is alive, then opens the received-item popup; success or
        /// not, IfFinished marks the context dirty.
        /// </summary>
        public void OnGetCraftedItemClick()
        {
            new TakeCraftedItemCmd()
            .IfOk(cmd =>
            {
                var response = ((TakeCraftedItemCmd)cmd).Response.Value;
                bool heroIsDead;
                // The user is read inside a using block so the read is released before the
                // notification and popup work.
                using (var u = AppModel.ReadUser())
                    heroIsDead = (u.Hero.State == HeroState.Dead);

                var rewardStr = new System.Text.StringBuilder()
                    .AppendFormat("{0}(1)", StaticData.Current.HeroData.HeroItemById[response.HeroItemObject.TypeId].Name);
                if (!heroIsDead)
                    rewardStr.AppendFormat(" , {0}({1})", Localizer.Instance.Localize("forms-common_heroExperience_name"), response.Experience);
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-reward", rewardStr), NotificationGroupId.Rewards);
                AppViewModel.Popups.Open(PopupType.ReceiveCraftedHeroItemPopup, new ReceiveCraftedHeroItemPopupContext.State { IsWeapon = _isWeapon, ItemId = response.HeroItemObject.Id });
            })
            .IfFinished(cmd => MarkAsDirty())
            .Execute();
        }

        public void OnCancelClick()
        {
            new CancelItemCraftCmd()
            .IfFinished(cmd => MarkAsDirty())
            .Execute();
        }

        /// <summary>
        /// A free boost is bought directly; otherwise the boost popup opens as an overlay and
        /// nothing is bought here.
        /// </summary>
        public void OnBoostClick()
        {
            if (FreeBoostAvailable.Value) // local buy
            {
                new BuyBoostTdrCmd(BoostTypeId.InstantCraftOrder, MeaninglessMagicId)
                .IfFinished(cmd => MarkAsDirty())
                .Execute();
                return;
            }
            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State());
        }
    }
}
