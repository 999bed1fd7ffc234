/*
 * Shows one clan-wall request for resources: the icon of the requested resource type, the amount
 * already sent (rounded) and the amount requested. The item listens for wall message changes and
 * refreshes only when the changed id is its own RequestId, re-reading the message and running the
 * same Set as an external caller. The help button first requires a trade gate building in the
 * user's sector, then opens the send-resources form addressed to the message's creator.
 */
using System;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.Clans.ClanBoard
{
    public class PrivateResourceAskItem : PrivateAskItemBase, ISettableContext<AllianceWallMessage>
    {
        public readonly IntProperty IconIndex = new IntProperty();
        public readonly StringProperty AlreadySent = new StringProperty();
        public readonly StringProperty Requested = new StringProperty();

        /// <summary>
        /// External setters pass through the protected override, so they get the base handling plus
        /// the resource fields.
        /// </summary>
        void ISettableContext<AllianceWallMessage>.Set(AllianceWallMessage value)
        {
            Set(value);
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            // The filter drops change events for other messages, so one item refreshes only for
            // its own request.
            Subscriber.Enable(user.Alliance.Wall.MessageChanged, i => i == RequestId);
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            var message = user.Alliance.Wall.GetMessage(RequestId);
            Set(message);
        }

        protected override void Set(AllianceWallMessage value)
        {
            base.Set(value);

            // With no requested resources, only the base part is applied and the three properties
            // keep whatever they held before.
            if (value.RequestedResources == null)
                return;

            IconIndex.Set((int) value.RequestedResources.ToResourcesType());

            // With no state or no sent record, nothing has been sent yet. Otherwise the sent record
            // of the message's state is shown.
            Resources sentResources = value.State == null ? null : value.State.SentResources;
            var alreadySent = sentResources == null ? 0 : sentResources.GetAny();
            // AwayFromZero sends halves outward, so a sent amount of 12.5 shows as 13, not the
            // banker's 12.
            AlreadySent.Set(Math.Round(alreadySent, MidpointRounding.AwayFromZero));

            Requested.Set(value.RequestedResources.GetAny());
        }

        public void OnHelpClick()
        {
            using (var user = Model.Base.AppModel.ReadUser())
            {
                // Without a trade gate, a notification is pushed that leads to the building shop's
                // command tab, and no form opens.
                if (!user.Sector.HasAnyBuilding(BuildingTypeId.BuildingIdTradeGate))
                {
                    Model.Base.AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText", NotificationGroupId.None, Model.Base.Common.Notification.NotificationTransitionType.BuildingShopFormCommandTab);
                    return;
                }

                var message = user.Alliance.Wall.GetMessage(RequestId);

                // The message may have been removed since the item was shown, so a missing message
                // just ends the click.
                if (message == null)
                    return;

                AppViewModel.Forms.Open(FormType.SendResourcesForm, new SendResourcesFormContext.State
                {
                    RequestId = RequestId,
                    TargetUserId = message.CreatorId
                });
            }
        }
    }
}
