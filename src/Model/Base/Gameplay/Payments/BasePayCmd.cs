/*
 * Base for payment commands that send store purchases to the game server. Subclasses build their
 * input in the constructor and call Init with a command name. On success, Edit applies the
 * returned account to the user's resources and then calls EditOnFullUserRefresh, which does
 * nothing here. Any error dispatches a global error event that offers relogin and restarts the
 * app.
 */
using System.Collections.Generic;
using Assets.Dependencies.Payments;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Model.Base.Gameplay.Payments
{
    public abstract class BasePayCmd<TIn> : UserEditCmd<TIn, BasePayCmd<TIn>.Output>
    {
        /// <summary>
        /// Purchases passed to the constructor, which subclasses map into their own request DTOs.
        /// </summary>
        protected readonly List<Purchase> Purchases;

        protected BasePayCmd(List<Purchase> purchases)
        {
            EventCategory = EventCategory.Bank;
            Purchases = purchases;
        }

        protected override void PreEdit(UserEditContext user, TIn input)
        {
            base.PreEdit(user, input);
        }

        protected override void Edit(UserEditContext user, TIn input, Output output)
        {
            // The account is applied before the hook, so an override sees the updated resources.
            user.Resources.UpdateAccount(output.Account);
            EditOnFullUserRefresh(user, input, output);
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, TIn input, Output output)
        {
        }

        /// <summary>
        /// Every fault gets the same handling: a relogin dialog whose result action restarts the
        /// app.
        /// </summary>
        protected override void HandleError(FaultDto faultDto)
        {
            StaticEvent.DispatchEnqueue(new GlobalEventGameCmdError
                {
                    Command = this,
                    Message = AppModel.Errors.GetMessage(faultDto, ErrorSource.GameCommand),
                    Buttons = ViewModel.Base.Popups.DialogResult.Relogin,
                    NativePopup = AppModel.Errors.NeedNativePopup(faultDto, ErrorSource.GameCommand),
                    ResultProcessingAction = result=>ViewModel.Base.AppViewModel.Restart()
                });
        }

        /// <summary>
        /// Server reply holding the updated account and per-purchase validation results. Results is
        /// not read in this class.
        /// </summary>
        public class Output
        {
            [Json.Json("a")]
            public UserAccount Account;
            [Json.Json("r")]
            public List<PurchaseValidationResult> Results;
        }
    }
}
