/*
 * Activates an item the user already owns, as a command sent to the server method
 * "ItemsManager.ActivateItem" with the item id. Validate checks the user's read-only state and
 * reports each failure by throwing a ClientLogicException with a specific error code. Edit looks
 * the item type up again, lets user.Items.ActivateItem write its results into the Output, removes
 * the item and then shows a notification built from the server message. EditOnFullUserRefresh
 * shows the same notification but changes no item state. Edit relies on the item type existing,
 * which is one of the things Validate checks.
 */
using System;
using System.Collections.Generic;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using UnityEngine;
using ErrorCode = Assets.Model.Base.Common.Errors.ErrorCode;

namespace Assets.Model.Base.Gameplay.Items.Commands
{
    public class ActivateItemCmd : UserEditCmd<ActivateItemCmd.Input, ActivateItemCmd.Output>
    {
        /// <summary>
        /// Tags the command with the shop analytics category and hands Init the server method name
        /// plus an Input carrying the item id.
        /// </summary>
        public ActivateItemCmd(int id)
        {
            EventCategory = EventCategory.Shop;
            Init("ItemsManager.ActivateItem", new Input { Id = id });
        }

        /// <summary>
        /// The checks run in a fixed order: the user owns the id, a static type exists for it, and
        /// the type allows direct activation. Items whose kind is not ItemEffect pass once these
        /// three hold, and only effect items reach the effect-specific checks below.
        /// </summary>
        protected override void Validate(UserReadContext user, Input input)
        {
            if (!user.Items.HasItem(input.Id))
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindBoughtItem, "Threre is no item with such id");

            var item = StaticData.Current.GetItemType(input.Id);
            if (item == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindItem, "Cannot find item type");

            if (!item.CanBeActivated)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotActivateBoughtItem, "Item cannot be activated directly");

            // trying to activate boost
            if (item.KindId != ItemKindId.ItemEffect)
                return;

            // trying to activate 'add raid locations' boost
            if (item.EffectTypeId == ItemEffectTypeId.AddLocations)
            {
                // A radar level of 0 means the sector has no radar, so extra raid locations cannot
                // be granted.
                if (user.Sector.GetRadarLevel() == 0)
                    throw new ClientLogicException(ErrorCode.Raid_RadarIsNotBuilt, "Radar is not built");

                // The comparison is >=, so the limit itself is already blocked: with a maximum of
                // 3 and 3 refreshes used today, activation is refused.
                if (user.Raids.TodayBonusRefreshesCount >= StaticData.Current.RaidData.BonusRefreshesMaxCount)
                    throw new ClientLogicException(ErrorCode.Raid_BonusRefreshesDailyLimitReached, "Reached daily limit of \"AddLocationsItem\" usage");
            }

            // trying to activate 'hero resurrection' boost
            if (item.EffectTypeId == ItemEffectTypeId.HeroImmediateRecovery && user.Hero.State != Assets.Model.Base.Gameplay.Hero.Data.HeroState.Dead)
                throw new ClientLogicException(ErrorCode.Hero_IsNotDead, "Cannot resurrect alive hero");

            // trying to activate 'robbery increase'
            if (item.EffectTypeId == ItemEffectTypeId.AddRaids)
            {
                // A null EffectBonus counts as 0, and the cast to int drops any fraction. Example:
                // counter 4 and bonus 2.0 give 6, which exceeds a limit of 5 and throws, while a
                // limit of 6 would still pass.
                if (user.Units.RobberyCounter + (int)item.EffectBonus.GetValueOrDefault() > StaticData.Current.KnownUsersData.UserExtraRobberyLimit)
                    throw new ClientLogicException(ErrorCode.Troops_RobberyLimitReached, "Robbery limit reached");

                // The stored usage count only applies if the last use fell on today's UTC date by
                // server time. A count left over from an earlier day is treated as 0, so the daily
                // limit resets without any separate reset step.
                var usedToday = user.Units.AddRaidItemsTodayTime.Date == AppModel.ServerTime.UtcNow.Date
                    ? user.Units.TodayAddRaidItemsUsed
                    : 0;

                if (usedToday >= StaticData.Current.KnownUsersData.UserExtraRobberyUsingLimit)
                    throw new ClientLogicException(ErrorCode.BlackMarket_ItemsUsageDailyLimitReached, "AddRaid item daily using limit reached");
            }
        }

        /// <summary>
        /// ActivateItem runs before RemoveItem, while the item still exists, and it fills the
        /// Output that the notification then reads.
        /// </summary>
        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            var item = StaticData.Current.GetItemType(input.Id);
            user.Items.ActivateItem(item, output);
            user.Items.RemoveItem(item.Id);
            PushLocalizedNotification(item, output.Message);
        }

        /// <summary>
        /// This takes the place of Edit when the whole user is refreshed, so it does not activate
        /// or remove the item again and only shows the notification.
        /// </summary>
        protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Output output)
        {
            var item = StaticData.Current.GetItemType(input.Id);
            PushLocalizedNotification(item, output.Message);
        }

        /// <summary>
        /// Chooses the notification text. The server message's Text wins over the item's static
        /// ActivationMessage, and key/value substitution happens only when a server message exists.
        /// Nothing is shown if the item or its GraphicsInfo is null, or if no text is left at the
        /// end.
        /// </summary>
        private static void PushLocalizedNotification(ItemType item, ItemActivationResultMessage message)
        {
            if(item == null || item.GraphicsInfo == null)
                return;
            string notifText = item.GraphicsInfo.ActivationMessage != null ? item.GraphicsInfo.ActivationMessage.Value : null;
            if (message != null)
            {
                // Example: if Text is null and ActivationMessage has a value, that static text is
                // used and its keys are still replaced from message.Keys and message.Values.
                notifText = message.Text ?? notifText;
                if (notifText == null)
                    return;

                notifText = StringUtils.FormatByKey(notifText, message.Keys, message.Values);
            }

            if (notifText == null)
                return;

            AppModel.Notifications.PushLocalizedNotification(notifText, NotificationGroupId.ItemsUse);
        }

        public class Input
        {
            [JsonAttribute("i")]
            public int Id;
        }

        /// <summary>
        /// Filled from the server reply and by ActivateItem. Each field is set only for the effect
        /// kinds that produce it, so most of them stay null for any one activation.
        /// </summary>
        public class Output
        {
            [JsonAttribute("b")]
            public MininBoostActivationResult MininBoostActivationResult;
            [JsonAttribute("d")]
            public int? ReceivedDrawingPart;
            [JsonAttribute(".t")]
            public int? TechnologyId;
            [JsonAttribute(".s")]
            public DateTime? SectorShieldUntil;
            [JsonAttribute("m")]
            public ItemActivationResultMessage Message;
            [JsonAttribute(".a")]
            public DateTime? ActivatedAt;
            [JsonAttribute(".f")]
            public DateTime? FinishesAt;
        }

        /// <summary>
        /// Holds the end time of an activated boost, if one was returned.
        /// </summary>
        public class MininBoostActivationResult
        {
            [JsonAttribute("u")]
            public DateTime? Until;
        }
    }
}
