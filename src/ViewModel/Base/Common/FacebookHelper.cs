/*
 * View-model wrapper around the Facebook social service. It exposes login state as properties and
 * an event, drives login and logout together with changes to auth credentials and app restarts,
 * and offers a prompt to link Facebook. State is created lazily by Init, which every public getter
 * and Login and Logout call first. Login either updates the account from an existing Facebook
 * session or runs the Facebook login; success reports to advertising and updates the account,
 * failure resets to guest and restarts, and cancel asks the player whether to retry.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.SocialInteraction.Facebook;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Login;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation.Dialogs;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common
{
	public sealed class FacebookHelper
	{
		/// <summary>
		/// Experience level the attach prompt is checked against in TryAttachWith.
		/// </summary>
		private const int FacebookAttachLevel = 10;

		public enum AttantionTo
		{
			UserLevel,
			FirstSignIn
		}

		/// <summary>
		/// Created on first use by Init.
		/// </summary>
		private BoolProperty _loggedIn;
		private BoolProperty _inited;
		private EventNoExcept _event;

		public EventNoExcept LoggedInEvent {
			get {
				Init ();
				return _event;
			}
		}

		public ReadProperty<bool> LoggedIn {
			get {
				Init ();
				return _loggedIn;
			}
		}

		public ReadProperty<bool> Inited {
			get {
				Init ();
				return _inited;
			}
		}

		/// <summary>
		/// The LoggedInEvent getter re-enters Init, which is harmless because _event and _loggedIn
		/// are already set by then. That inner call can be the one that creates _inited. Every
		/// later _loggedIn change is passed to the event's Enqueue.
		/// </summary>
		private void Init ()
		{
			if (_event == null) {
				_event = new EventNoExcept ("FacebookHelper.LoggedIn");
			}

			if (_loggedIn == null) {
				_loggedIn = new BoolProperty (AppModel.Social.Facebook.IsLoggedIn);
				_loggedIn.OnChange += LoggedInEvent.Enqueue;
			}

			if (_inited == null) {
				_inited = new BoolProperty (false);
				// Once the Facebook service has initialized, marks Inited and reads the login
				// state again.
				AppModel.Social.Facebook.PerformAfterInit (() => {
					_inited.Set (true);
					_loggedIn.Set (AppModel.Social.Facebook.IsLoggedIn);
				});
			}
		}

		public void PrepareToLoginAndRestart ()
		{
			AppModel.Settings.AuthServer.ResetCredentialsTo (AuthenticateUtils.AccountType.Authorized);
			AppViewModel.Restart ();
		}

		public void Login (Action<QueueActionStatus> onActionFinish)
		{
			Init ();

			if (AppModel.Social.Facebook.IsLoggedIn) {
				UpdateAccount (onActionFinish);
			} else {
				AppModel.Social.Facebook.Login ((loginResult, message) => {
					if (!string.IsNullOrEmpty (message)) {
						AppViewModel.Dialogs.OpenMessageBox (message, DialogResult.Ok, true,
							dialogResult => ProcessLoginResult (loginResult, onActionFinish));
					} else {
						ProcessLoginResult (loginResult, onActionFinish);
					}
					// Set as soon as the result arrives, even while the message box is still open.
					_loggedIn.Set (loginResult == FacebookManager.LoginResultEnum.Successful);
				});
			}
		}

		/// <summary>
		/// Local state goes false first, then credentials switch to guest, then the Facebook
		/// session is closed.
		/// </summary>
		public void Logout ()
		{
			Init ();

			_loggedIn.Set (false);
			AppModel.Settings.AuthServer.ResetCredentialsTo (AuthenticateUtils.AccountType.Guest);
			AppModel.Social.Facebook.Logout ();
		}

		/// <summary>
		/// UserLevel prompts only at level exactly 10, that is on reaching it; FirstSignIn prompts
		/// on the day's first sign-in at level 10 or above. Example: at level 12, UserLevel returns
		/// early while FirstSignIn goes on to TryAttach.
		/// </summary>
		public void TryAttachWith (AttantionTo attantion)
		{
			if (attantion == AttantionTo.FirstSignIn && !AppModel.Settings.GameServer.FirstSignInToday) {
				return;
			}

			bool levelEqual;
			using (var user = AppModel.ReadUserOrUseCurrent ()) {
				levelEqual = attantion == AttantionTo.UserLevel ?
					user.Experience.Level == FacebookAttachLevel :
					user.Experience.Level >= FacebookAttachLevel;
			}

			if (!levelEqual)
				return;

			TryAttach ();
		}

		/// <summary>
		/// No stored attach data, an earlier "don't show" choice or an existing login skips the
		/// prompt.
		/// </summary>
		private void TryAttach ()
		{
			var data = AppModel.Settings.FacebookAttachData;
			if (data == null || data.IgnoreAttachPopup || LoggedIn)
				return;

			var lastTime = data.LastTimeShowingAttachFacebook;
			var serverTimeNow = AppModel.ServerTime.UtcNow;

			var timeSpan = serverTimeNow - lastTime;

			// Days counts whole days, so 23h59m since the last prompt gives 0 and no prompt, while
			// 24h gives 1.
			if (timeSpan.Days >= 1) {
				AppViewModel.Dialogs.OpenMessageBox (
					Localizer.Instance.Localize ("forms-attachFacebookForm-desc"),
					new[] { new ButtonContext.AlertButtonData { Type = DialogResult.ConntectToFb } },
					result => {
						// Choosing connect records the time and restarts into an authorized login
						// through PrepareToLoginAndRestart; the checkbox callback below records
						// the time and the ignore choice.
						if (result == DialogResult.ConntectToFb) {
							AppModel.Settings.FacebookAttachData = new FacebookAttachData {
								LastTimeShowingAttachFacebook = serverTimeNow
							};
							AppViewModel.Facebook.PrepareToLoginAndRestart ();
						}
					},
					null,
					Localizer.Instance.Localize ("forms-attachFacebookForm-desc2"),
					true,
					false,
					new CheckBoxContext.Data {
						Text = Localizer.Instance.Localize ("forms-attachFacebookForm-dnshow"),
						OnDialogResult = (result, isChecked) => {
							AppModel.Settings.FacebookAttachData = new FacebookAttachData {
								LastTimeShowingAttachFacebook = serverTimeNow,
								IgnoreAttachPopup = isChecked
							};
						}
					}
				);
			}
		}

		private void ProcessLoginResult (FacebookManager.LoginResultEnum loginResultEnum, Action<QueueActionStatus> onActionFinish)
		{
			switch (loginResultEnum) {
			case FacebookManager.LoginResultEnum.Successful: 
				AppModel.Advertising.ReportFacebookLogin ();
				UpdateAccount (onActionFinish);
				break;

			case FacebookManager.LoginResultEnum.Failed: 
				AppModel.Settings.AuthServer.ResetCredentialsTo (AuthenticateUtils.AccountType.Guest);
				AppViewModel.Restart ();
				break;

			// Ok means retry and restarts with the current credentials; any other result resets to
			// guest first.
			case FacebookManager.LoginResultEnum.Canceled:
				AppViewModel.Dialogs.OpenMessageBox (Localizer.Instance.Localize ("facebook-user_cancelled_error_text"),
					new[] { new ButtonContext.AlertButtonData { Type = DialogResult.Cancel, ButtonCaption = Localizer.Instance.Localize ("forms-login-continueGame") },
						new ButtonContext.AlertButtonData { Type = DialogResult.Ok, ButtonCaption = Localizer.Instance.Localize ("global-app_retry") } },
					result => {
						if (result != DialogResult.Ok) {
							AppModel.Settings.AuthServer.ResetCredentialsTo (AuthenticateUtils.AccountType.Guest);
						} 
						AppViewModel.Restart ();
					},
					null, string.Empty, false, false);
				break;
			}
		}

		/// <summary>
		/// Stores fresh Facebook credentials in the auth settings before asking the Facebook
		/// service to update the account, which receives onActionFinish.
		/// </summary>
		private void UpdateAccount (Action<QueueActionStatus> onActionFinish)
		{
			AppModel.Settings.AuthServer.Credentials.UpdateFacebookData (AppModel.Social.Facebook.CreateCredentials ());
			AppModel.Social.Facebook.UpdateAccount (onActionFinish);
		}
	}
}
