/*
 * Shows server command errors to the player. Init subscribes to game and auth command error events
 * delivered on the main thread, and both are routed into OnCommandError. A data-protection fault
 * opens its own popup with agreement ids read from the fault message. Any other error gets its
 * text filled in, is logged as a warning, and is shown as a notification or as a native or in-game
 * dialog wired to the event's result callback. Only game errors raise ErrorOccured.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;
using Json;
namespace Assets.ViewModel.Base.Common
{
	internal static class ErrorPopupManager
	{
		/// <summary>
		/// Fault code that sends the error to the data-protection popup instead of the usual
		/// display.
		/// </summary>
		private const int DataProtectionValidationFailedCode = -16;

		private static readonly ILog Log = LogManager.GetLogger (typeof(ErrorPopupManager));

		public static event Action ErrorOccured;

		/// <summary>
		/// Handlers are only attached here, so errors are handled only after Init has run.
		/// </summary>
		public static void Init ()
		{
			StaticEvent.SubscribeAsyncOnMainThread <GlobalEventGameCmdError> ("GameErrorsManager.OnGameCommandError",OnGameCommandError);
			StaticEvent.SubscribeAsyncOnMainThread <GlobalEventAuthCmdError> ("GameErrorsManager.OnAuthCommandError",OnAuthCommandError);
		}

		static void OnAuthCommandError (GlobalEventAuthCmdError e)
		{
			OnCommandError (e.Tag, e.FaultDto, e);
		}

		static void OnGameCommandError (GlobalEventGameCmdError e)
		{
			if (ErrorOccured != null)
				ErrorOccured ();

			FaultDto faultDto = e.FaultDto;
			OnCommandError (e.Tag, faultDto, e);				
		}

		static void OnCommandError (string tag, FaultDto faultDto, GlobalEventCmdError  e)
		{
			// The fault message is parsed as a JSON list of ints, and the event's result callback
			// goes to the popup so the caller's processing continues from there.
			if (faultDto != null && faultDto.Code == DataProtectionValidationFailedCode) {
				AppViewModel.Alerts.Open (PopupType.GlobalDataProtectionPopup, new GlobalDataProtectionPopupContext.State {
					Callback = e.ResultProcessingAction,
					Agreements = faultDto.Message.FromJsonStr<List<int>> ()
				});
				return;
			}

			// Text fallback order: the event's own text, then the fault message, then the
			// localized unknown-error text, then the English literal when Localize returns null.
			if (string.IsNullOrEmpty (e.Message.MainMessage)) {
				if (faultDto != null) {
					e.Message.MainMessage = faultDto.Message;
				}
				if (string.IsNullOrEmpty (e.Message.MainMessage)) {
					e.Message.MainMessage = Localizer.Instance.Localize ("model-logic-errorManager-unknown") ?? "Unknown error. Please, try again";
				}
			}

			if (faultDto != null) {
				Log.WarnFormat ("{0}: {1}\nFaultDto - {2}", tag, e.Message.MainMessage, faultDto.ToString ());
			} else {
				Log.WarnFormat ("{0}: {1}", tag, e.Message.MainMessage);
			}

			// A notification replaces the dialog; the notification branch never calls
			// ResultProcessingAction.
			if (e.Notification) {
				if (e.TransitionType.HasValue) {
					AppModel.Notifications.PushLocalizedNotification (e.Message.MainMessage, NotificationGroupId.ServerError, e.TransitionType.Value);
				} else {
					AppModel.Notifications.PushLocalizedNotification (e.Message.MainMessage, NotificationGroupId.ServerError);
				}
			} else {
				ShowDialog (e.NativePopup, e.Message, e.Buttons, e.ResultProcessingAction, e.TimeoutMs, e.ButtonsData);
			}
		}

		/// <summary>
		/// A non-empty buttonsData takes precedence over the buttons flags. The action is
		/// null-checked inside each result lambda, so a dialog can open without a callback. The
		/// native caption falls back to a localized default when Caption is null.
		/// </summary>
		static void ShowDialog (bool native, CmdErrorMessage messages, DialogResult buttons, Action<DialogResult> action, int timeoutMs, ButtonContext.AlertButtonData[] buttonsData)
		{
			if (native) {
				string header = messages.Caption ?? Localizer.Instance.Localize ("model-logic-errorManager-nativePopupCaption");
				if (buttonsData == null || buttonsData.Length == 0) {
					AppViewModel.Dialogs.OpenNativeMessageBox (header, messages.MainMessage, buttons, result => {
						if (action != null)
							action (result);
					});
				} else {
					AppViewModel.Dialogs.OpenNativeMessageBox (header, messages.MainMessage, buttonsData, result => {
						if (action != null)
							action (result);
					});
				}
			} else {
				if (buttonsData == null || buttonsData.Length == 0) {
					AppViewModel.Dialogs.OpenMessageBox (
						messages.MainMessage, buttons, true,
						result => {
							if (action != null) {
								action (result);
							}
						},
						messages.ExceptionMessage
					);
				} else {
					AppViewModel.Dialogs.OpenMessageBox (
						messages.MainMessage, buttonsData,
						result => {
							if (action != null) {
								action (result);
							}
						},
						null,
						messages.ExceptionMessage,
						false,
						false,
						null,
						0, 0,
						string.Empty,
						null
					);
				}
			}
		}
	}
}
