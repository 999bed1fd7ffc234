/*
 * Connects the model's interaction checks to the UI before a troop order or action on a map
 * object. user.Interactions.Check reports success, warnings or failure. Success calls
 * onResult(true) and failure calls onResult(false) after showing the reason. Warnings open a one-
 * or multi-warning dialog; only an Ok answer calls checkObject.IgnoreWarningsAndContinue, and the
 * warning path never calls onResult itself.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.ViewModel.Base.Popups;
using static Assets.ViewModel.Base.Popups.ButtonContext;
using System;

namespace Assets.ViewModel.Base.Common
{
    public class UserInteractionsManagerVM
    {
        public void CheckAction(UserReadContext user, MapObjectTypeId mapObjectType, long targetId, TroopsOrderId troopsOrderId, Action<bool> onResult, Troops actionTroops = null)
        {
            // An order with no matching action type is treated as allowed: onResult(true) is
            // called at once and no check runs.
            var actionType = UserInteractionsManager.ToActionType(troopsOrderId);
            if (actionType == null)
            {
                onResult(true);
                return;
            }

            CheckAction(user, mapObjectType, targetId, actionType.Value, onResult, actionTroops);
        }

        public void CheckAction(UserReadContext user, MapObjectTypeId mapObjectType, long targetId, ActionType actionType, Action<bool> onResult, Troops actionTroops = null)
        {
            // A null callback means no check is run at all.
            if (onResult == null)
                return;

            // With zero warnings, the warning delegate shows nothing and nothing else happens from
            // here.
            user.Interactions.Check(mapObjectType, targetId, actionType,
                () =>
                    {
                        onResult(true);
                    },
                (checkObject, result) => {
                        //popup
                        if (result.Warnings.Count > 1)
                            ShowMultiWarningPopup(checkObject, result);
                        else if (result.Warnings.Count == 1)
                            ShowSingleWarningPopup(checkObject, result);
                    },
                (result) => {
                        //fail
                        HandleFailView(result);
                        // The failure is shown to the player before false is reported.
                        onResult(false);
                    },
                    actionTroops);
        }

        /// <summary>
        /// Any dialog result other than Ok drops the action with no further callback.
        /// </summary>
        private static void ShowMultiWarningPopup(UserInteractionsManager.CheckObject checkObject, UserInteractionsWarningResult result)
        {
            AppViewModel
                .Alerts.Open(PopupType.UserInteractionWarningsPopup, new UserInteractionWarningsPopupContext.State()
                    {
                        Result = result,
                        Callback = dialogResult =>
                            {
                                if (dialogResult == DialogResult.Ok)
                                    checkObject.IgnoreWarningsAndContinue();
                            }
                    });
        }

        private static void ShowSingleWarningPopup(UserInteractionsManager.CheckObject checkObject, UserInteractionsWarningResult result)
        {
            // Only the first warning's text is shown, with Ok and Cancel buttons.
            var buttonData = new[]
                {
                    new AlertButtonData { Type = DialogResult.Ok },
                    new AlertButtonData { Type = DialogResult.Cancel },
                };

            AppViewModel
                .Dialogs.OpenMessageBox(UserInteractionsWarningResult.GetWarningTextFull(result.Warnings[0]), buttonData, dialogResult =>
                    {
                        if (dialogResult == DialogResult.Ok)
                            checkObject.IgnoreWarningsAndContinue();
                    });
        }

        /// <summary>
        /// For notifications, structured NotificationArgs take priority, then a plain message under
        /// group None. An empty message shows nothing, as it does for alerts. Fail types not listed
        /// here show nothing.
        /// </summary>
        private static void HandleFailView(UserInteractionsFailResult result)
        {
            switch (result.FailType)
            {
                case UserInteractionsFailResult.VisualizationType.Notification:
                    if (result.NotificationArgs != null)
                        AppModel.Notifications.Push(result.NotificationArgs.Value);
                    else if(!string.IsNullOrEmpty(result.Message))
                        AppModel.Notifications.Push(result.Message, Model.Base.Gameplay.Users.Data.NotificationGroupId.None);

                    break;

                case UserInteractionsFailResult.VisualizationType.Alert:
                    if (!string.IsNullOrEmpty(result.Message))
                        AppViewModel.Dialogs.OpenMessageBox(result.Message, DialogResult.Ok, true);

                    break;
                case UserInteractionsFailResult.VisualizationType.BuyMissilesPopup:
                    // This popup ignores result.Message.
                    AppViewModel.Dialogs.ShowIsNotEnoughMissilesPopup();
                    break;
            }
        }
    }
}
