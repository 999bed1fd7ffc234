/*
 * Opens the troop-sending form in its different modes. Each static helper fills a
 * SendTroopsContext.State with some mix of owner, target, order, troop filter category and mode
 * configurator, then passes it with FormType.SendTroopsForm to AppViewModel.Forms.Open. The
 * instance side only reports its form type and, on opening, may reset the troop list's scroll
 * position. Each helper sets a different subset of State fields, so a field that a helper leaves
 * out keeps whatever default State gives it.
 */
using System;
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.Views.Base.Common;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Troops;
using static Assets.Model.Base.Gameplay.Troops.BattleResult;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Base.Forms
{
    public class SendTroopsForm : Form<SendTroopsContext>
    {
        /// <summary>
        /// Scroll view that holds the troop list. It may be null, so OnOpened checks it before use.
        /// </summary>
        public UIScrollView TroopsScroll;

        /// <summary>
        /// Every helper below passes this same FormType to Forms.Open, which is what ties their
        /// states to this form.
        /// </summary>
        public override FormType Type
        {
            get { return FormType.SendTroopsForm; }
        }

        /// <summary>
        /// The order picks the mode configurator and filter. Intelligence gets
        /// IntelligenceModeConfigurator. MissileStrike1 gets MissileModeConfigurator and narrows
        /// the filter to ThisUserMissiles. Any other order falls back to ForwardModeConfigurator.
        /// The optional requestId is passed through unchanged and stays null when omitted.
        /// </summary>
        public static void ForwardSending(long targetId, TroopsOrderId order, long? requestId = null)
        {
            BaseSTModeConfigurator sendTroopsMode;

            // This default filter is replaced only in the missile branch.
            var filteredId = TroopsFilterCategories.ThisUserAll;
            switch (order)
            {
                case TroopsOrderId.Intelligence:
                    sendTroopsMode = new IntelligenceModeConfigurator();
                    break;
                case TroopsOrderId.MissileStrike1:
                    sendTroopsMode = new MissileModeConfigurator();
                    filteredId = TroopsFilterCategories.ThisUserMissiles;
                    break;
                default:
                    sendTroopsMode = new ForwardModeConfigurator();
                    break;
            }

            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                    {
                        OwnerId = AppModel.UserId,
                        TargetId = targetId,
                        OrderId = order,
                        FilterCategory = filteredId,
                        ModeConfigurator = sendTroopsMode,
                        RequestId = requestId
                    });
        }

        /// <summary>
        /// Both owner and target are the current user. Unlike FromBunker, this sets no filter
        /// category.
        /// </summary>
        public static void ToBunker()
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                {
                    OwnerId = AppModel.UserId,
                    TargetId = AppModel.UserId,
                    ModeConfigurator = new ToBunkerModeConfigurator(),
                    OrderId = TroopsOrderId.Bunker
                });
        }

        /// <summary>
        /// Counterpart of ToBunker: it uses the Return order and limits the list to troops that are
        /// ThisUserInBunker.
        /// </summary>
        public static void FromBunker()
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                {
                    OwnerId = AppModel.UserId,
                    TargetId = AppModel.UserId,
                    OrderId = TroopsOrderId.Return,
                    ModeConfigurator = new BunkerReturnModeConfigurator(),
                    FilterCategory = TroopsFilterCategories.ThisUserInBunker
                });
        }

        /// <summary>
        /// MapObjectType marks the target as a raid location. The order comes from the caller, and
        /// no filter category is set.
        /// </summary>
        public static void ToRaidLocation(long id, TroopsOrderId order)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                    {
                        OwnerId = AppModel.UserId,
                        TargetId = id,
                        MapObjectType = MapObjectTypeId.RaidLocation,
                        ModeConfigurator = new ForwardModeConfigurator(),
                        OrderId = order
                    });
        }

        /// <summary>
        /// Limits the list to the current user's troops that are ThisUserInOtherSector, for return
        /// from targetId.
        /// </summary>
        public static void ReturnFromTarget(long targetId)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                    {
                        OwnerId = AppModel.UserId,
                        TargetId = targetId,
                        FilterCategory =
                            TroopsFilterCategories.ThisUserInOtherSector,
                        OrderId = TroopsOrderId.Return,
                        ModeConfigurator = new ReturnModeConfigurator()
                    });
        }

        /// <summary>
        /// Unlike the other return helpers, the owner comes from the caller and the list is
        /// filtered to AllyUnit.
        /// </summary>
        public static void ToTroopsOwner(long ownerId, long targetId)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                {
                    OwnerId = ownerId,
                    TargetId = targetId,
                    FilterCategory = TroopsFilterCategories.AllyUnit,
                    OrderId = TroopsOrderId.Return,
                    ModeConfigurator = new ReturnModeConfigurator()
                });
        }

        /// <summary>
        /// Sets neither owner nor target. The battle message id goes in as RequestId, and the fixed
        /// TitleKey and the hero battle info go along with it.
        /// </summary>
        public static void BattleReportLosses(long messageId, HeroBattleInfo heroBattleInfo)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                {
                    FilterCategory = TroopsFilterCategories.HeroSquadLosses,
                    OrderId = TroopsOrderId.BattleReportHeroSquadReview,
                    MapObjectType = MapObjectTypeId.UserOrLocation,
                    ModeConfigurator = new BattleReportModeConfigurator(),
                    RequestId = messageId,
                    TitleKey = "forms-BattleResultReport_squadLossesTitle",
                    BattleResultHeroInfo = heroBattleInfo
                });
        }

        /// <summary>
        /// Ownership decides the mode. If ownerId is the current user, the form opens with Return,
        /// ThisUserInOtherSector and ReturnModeConfigurator. Otherwise it opens with Review,
        /// RaidTroops and ReviewModeConfigurator.
        /// </summary>
        public static void ViewOrReturnEmitterTroops(long ownerId, long targetId)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                    {
                        OwnerId = ownerId,
                        TargetId = Math.Abs(targetId)*-1,
                        OrderId =
                            AppModel.UserId == ownerId
                                ? TroopsOrderId.Return
                                : TroopsOrderId.Review,
                        FilterCategory =
                            AppModel.UserId == ownerId
                                ? TroopsFilterCategories.ThisUserInOtherSector
                                : TroopsFilterCategories.RaidTroops,
                        ModeConfigurator = AppModel.UserId == ownerId ? new ReturnModeConfigurator() : new ReviewModeConfigurator() as BaseSTModeConfigurator
                    });
        }

        /// <summary>
        /// Passes the caller's dictionary straight through as SquadSectorTroops. No target or mode
        /// configurator is set.
        /// </summary>
        public static void HeroSquadReview(long ownerId, System.Collections.Generic.Dictionary<int,long> heroSquadTroops)
        {
            AppViewModel.Forms.Open(
                FormType.SendTroopsForm,
                new SendTroopsContext.State
                {
                    OwnerId = ownerId,
                    OrderId = TroopsOrderId.HeroSquadReview,
                    SquadSectorTroops = heroSquadTroops,                    
                    FilterCategory = TroopsFilterCategories.HeroSquadReview
                });
        }

        /// <summary>
        /// Resets the scroll only when the current state asks for a refresh and a scroll view is
        /// assigned.
        /// </summary>
        protected override void OnOpened()
        {
            if (Context.CurrentState.RefreshState && TroopsScroll != null)
            {
                TroopsScroll.ResetPosition(); 
            }
        }
    }
}
