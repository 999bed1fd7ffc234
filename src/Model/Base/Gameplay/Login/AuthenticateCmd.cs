/*
 * Builds and sends the login request to the auth server, then applies the answer to app-wide
 * settings. The constructor gathers device, locale, push token and any stored credentials into
 * Input, picks a per-platform device identifier and signs a few of those fields; Start stores the
 * queue callback and executes. A successful response leads to one of three outcomes: a maintenance
 * notice, a mandatory update prompt, or processing on the main thread by OnOkImpl. OnOkImpl saves
 * credentials and configures the game server, social data and bundle manifest. Failures from the
 * server or from that processing share one popup path that restarts the app.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Assets.Dependencies.Build;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Login.Bundles;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.AuthServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Json;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Analytics;

namespace Assets.Model.Base.Gameplay.Login
{
	/// <summary>
	/// Implements IQueueAction, so a queue drives it through Start and learns the outcome from the
	/// callback passed there.
	/// </summary>
	public class AuthenticateCmd : AuthCmd<AuthenticateCmd.Input, AuthenticateCmd.Output>, IQueueAction
	{
		/// <summary>
		/// Request body; the short JSON keys are the wire names, and nullable fields such as
		/// ServerId, SocialId and the failure flags stay null unless there is data for them.
		/// </summary>
		public class Input
		{
			[JsonAttribute("g")]
			public string AppId;

			[JsonAttribute("s")]
			public int? ServerId;

			[JsonAttribute("v")]
			public string ClientVersion;

			[JsonAttribute("p")]
			public PlatformId ClientPlatformId;

			[JsonAttribute("l")]
			public string Locale;

			[JsonAttribute("t")]
			public string DeviceToken;

			[JsonAttribute("ai")]
			public long? SocialId;

			[JsonAttribute("ak")]
			public string AuthSecurityKey;

			[JsonAttribute("gi")]
			public long? GuestSocialId;

			[JsonAttribute("gk")]
			public string GuestAuthSecurityKey;

			[JsonAttribute("fi")]
			public string FbId;

			[JsonAttribute("fa")]
			public string FbAuth;

			[JsonAttribute("fc")]
			public string FbCookie;

			[JsonAttribute("ii")]
			public string GuestId;

			[JsonAttribute(".ma")]
			public string MacAddress;

			[JsonAttribute("iv")]
			public string VendorId;

			[JsonAttribute("ig")]
			public string GcId;

			[JsonAttribute("n")]
			public string Signature;

			[JsonAttribute("mc")]
			public string TexturesCompression;

			[JsonAttribute("mh")]
			public string KnownManifestHash;

			[JsonAttribute("ia")]
			public string AdvertiserId;

			[JsonAttribute("f")]
			public List<string> Friends;

			[JsonAttribute("pc")]
			public int? CampaignId;

			[JsonAttribute("pa")]
			public byte? ActionId;

			[JsonAttribute("pt")]
			public int? NotificationTypeId;

			[JsonAttribute(".ne")]
			public bool? NameResolutionFailure;

			[JsonAttribute(".ic")]
			public bool? Ip4ConnectFailure;

			/// <summary>
			/// Shallow copy used for logging with the four secret fields cleared; the Friends list
			/// is shared with the original request, so changing it on the copy would change the
			/// request too.
			/// </summary>
			public Input WithoutSecrets()
			{
				Input copy = (Input)MemberwiseClone();
				copy.AuthSecurityKey = null;
				copy.GuestAuthSecurityKey = null;
				copy.FbAuth = null;
				copy.FbCookie = null;
				return copy;
			}
		}

		/// <summary>
		/// Response body; TechWorks and the update fields choose the branch taken in OnOk, and
		/// BundleManifestV2 is the manifest OnOkImpl reads.
		/// </summary>
		public class Output
		{
			[JsonAttribute("id")]
			public long Id;

			[JsonAttribute("v")]
			public string ServerVersion;

			[JsonAttribute("guestId")]
			public string GuestId;

			[JsonAttribute("fbId")]
			public string FacebookId;

			[JsonAttribute("gcId")]
			public string GameCenterId;

			[JsonAttribute("d")]
			public string AuthSecurityKey;

			[JsonAttribute("sig")]
			public string GameAuthKey;

			[JsonAttribute("sd")]
			public string GameAuthSeed;

			[JsonAttribute("segment")]
			public string Segment;

			[JsonAttribute("server")]
			public int ServerId;

			[JsonAttribute("locale")]
			public string DefaultLocale;

			[JsonAttribute("fs")]
			public List<string> FriendsSocialIds;

			[JsonAttribute("i")]
			public bool IsUpdateMandatory;

			[JsonAttribute("updateTexts")]
			public UpdateTexts UpdateTexts;

			[JsonAttribute("techworks")]
			public TechWorksTexts TechWorks;

			[JsonAttribute(".t")]
			public bool? UseTestAppsee;

			[JsonAttribute(".e")]
			public bool UseExposedRequestSign;

			[JsonAttribute("f")]
			public string FakeUser;

			[JsonAttribute("bm")]
			public Manifest BundleManifest;

			[JsonAttribute("bv")]
			public ManifestDto BundleManifestV2;

			private GameCluster _cluster;

			/// <summary>
			/// Built on first access and cached, so later changes to ServerId, DefaultLocale or
			/// Segment are not reflected; the cluster holds the single Segment address.
			/// </summary>
			[JsonSkip]
			public GameCluster Cluster => _cluster ?? (_cluster = new GameCluster
			{
				Id = ServerId,
				Locale = DefaultLocale,
				SegmentAddresses = new List<string>
				{
					Segment
				}
			});
		}

		public class UpdateTexts
		{
			[JsonAttribute("l")]
			public LocalizedText NewVersionLabel;

			[JsonAttribute("b")]
			public LocalizedText UpdateButtonText;

			[JsonAttribute("c")]
			public LocalizedText CancelButtonText;
		}

		public class TechWorksTexts
		{
			[JsonAttribute("h")]
			public LocalizedText WindowTitle;

			[JsonAttribute("b")]
			public LocalizedText ButtonText;

			[JsonAttribute("t")]
			public LocalizedText WindowText;
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Set by Start and null until then; every report to it goes through NullSafeInvoke.
		/// </summary>
		private Action<QueueActionStatus> _onFinished;

		/// <summary>
		/// Loaded in the constructor; OnOkImpl merges the new credentials into it and saves it
		/// back.
		/// </summary>
		private readonly ClientData _clientData;

		public AuthenticateCmd()
		{
			// Null when nothing is stored yet; the request then carries only device data and no
			// social ids or keys.
			AuthServerUserCredentials credentials = AppModel.Settings.AuthServer.Credentials;
			List<string> friendIds = new List<string>(AppModel.Social.Facebook.FriendsIds);
			Input input = new Input
			{
				AppId = BuildSettings.ApplicationId.ToString(CultureInfo.InvariantCulture),
				ClientVersion = AppModel.Settings.Device.AppClientVersion,
				ClientPlatformId = AppModel.Settings.Device.DeviceType.ToPlatformId(),
				Locale = AppModel.Settings.GetDeviceCulture().Name,
				DeviceToken = AppModel.Settings.Device.PushNotificationsToken,
				TexturesCompression = AppModel.Settings.Device.TexturesCompression,
				Friends = friendIds
			};
			// Connection problems recorded earlier are reported to the server; the flags stay null
			// rather than false when there is nothing to report.
			if (AppModel.Settings.AuthServer.NameResolutionFailure)
			{
				input.NameResolutionFailure = true;
			}

			if (AppModel.Settings.AuthServer.Ip4ConnectFailure)
			{
				input.Ip4ConnectFailure = true;
			}

			if (credentials != null)
			{
				credentials.Validate("AuthCmd");
				// ServerId is only sent together with existing credentials.
				input.ServerId = AppModel.Settings.AuthServer.ServerToSelect;
				input.SocialId = credentials.SocialId;
				input.AuthSecurityKey = credentials.AuthSecurityKey;
				input.FbId = credentials.FacebookId;
				input.FbAuth = credentials.FacebookAccessToken;
				input.GuestSocialId = credentials.GuestSocialId;
				input.GuestAuthSecurityKey = credentials.GuestAuthSecurityKey;
			}
			_clientData = AuthenticateUtils.LoadClientData();
			// Each platform contributes a different device identifier; other DeviceOSId values add
			// none.
			switch (AppModel.Settings.Device.DeviceType)
			{
				case DeviceOSId.None:
					// With no device OS the stored client GUID serves as the vendor id.
					input.VendorId = _clientData.ClientGUID;
					break;
				case DeviceOSId.iOs:
					// A non-empty vendor id kept in the stored credentials is preferred over the
					// device's current identifier.
					input.VendorId = ((credentials != null && !string.IsNullOrEmpty(credentials.VendorId)) ? credentials.VendorId : AppModel.Settings.Device.VendorIdentifier);
					break;
				case DeviceOSId.Android:
				case DeviceOSId.Amazon:
					// An empty device guest id is replaced by a fixed fallback string.
					input.GuestId = (string.IsNullOrEmpty(AppModel.Settings.Device.GuestId) ? "-3e689bd6c96401f9c1274cbf62483818278e6927" : AppModel.Settings.Device.GuestId);
					input.MacAddress = AppModel.Settings.Device.MacAddress;
					break;
			}
			// The signature covers these six fields concatenated with no separator, and null
			// values become empty text; GcId and FbCookie are never set here, so an Android
			// request signs guest id + app id + Facebook id + token. It must be computed after
			// every field above is final.
			input.Signature = SignatureUtils.GenerateLoginSignature($"{input.GuestId}{input.AppId}{input.FbId}{input.GcId}{input.DeviceToken ?? ""}{input.FbCookie}");
			// Hands the command tag and request body to the base class before Execute can run.
			Init("Authenticate", input);
		}

		/// <summary>
		/// The callback is stored before Execute so that any result handler can report back to the
		/// queue.
		/// </summary>
		public void Start(Action<QueueActionStatus> onFinished)
		{
			_onFinished = onFinished;
			Execute();
		}

		protected override bool OnStarting()
		{
			// Logs the request via WithoutSecrets so keys and Facebook tokens are not written to
			// the log.
			Log.InfoFormat("Authenticate by {0} with {1}", base.Request.Url, base.Request.Dto.WithoutSecrets().ToJsonStr(false));
			StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.Authenticating);
			return false;
		}

		protected override void OnOk()
		{
			// A maintenance notice takes precedence over any update flag and skips all settings
			// processing.
			if (base.Response.Dto.TechWorks != null)
			{
				OnTechWorks(base.Response.Dto.TechWorks);
			}
			else
			{
				// A mandatory update stops here: credentials are not saved and the IPv4 failure
				// flag stays set.
				if (base.Response.Dto.IsUpdateMandatory)
				{
					OnUpdate(base.Response.Dto.UpdateTexts, isMandatory: true);
					return;
				}
				// Settings and UI work runs on the main thread; an exception there is turned into
				// the normal failure popup rather than escaping the dispatcher.
				AppModel.MainThread.DispatchOrEnqueue("AuthenticateCmd.OnOk", delegate
				{
					try
					{
						OnOkImpl();
					}
					catch (Exception ex)
					{
						Log.Error("Error on Authenticate result processing: " + ex, ex);
						OnAuthenticateFailed(this, ex);
					}
				});
				// After a successful answer the recorded IPv4 failure is cleared in memory and in
				// storage so later requests stop reporting it; this runs right after dispatching,
				// whether or not OnOkImpl has run yet.
				if (AppModel.Settings.AuthServer.Ip4ConnectFailure)
				{
					AppModel.Settings.AuthServer.Ip4ConnectFailure = false;
					AuthenticateUtils.SaveIp4ConnectFailure(false);
				}
			}
		}

		protected override void OnError(FaultDto faultDto)
		{
			Log.WarnFormat("{0}: ERROR, FaultDto - {1}", base.Request.Tag, base.Response.FaultDto.ToString());
			// Passing null makes OnAuthenticateFailed build the popup from the server's FaultDto.
			OnAuthenticateFailed(this, null);
		}

		private void OnOkImpl()
		{
			// Settings are updated from the response first, so the credentials read next are the
			// ones the server returned.
			AppModel.Settings.AuthServer.Update(base.Response.Dto);
			AuthServerUserCredentials credentials = AppModel.Settings.AuthServer.Credentials;
			credentials.Validate("Auth.OnOkImpl");
			// Guest and social credentials are saved under different account types.
			AuthenticateUtils.AccountType accountType = ((!credentials.IsGuest) ? AuthenticateUtils.AccountType.Social : AuthenticateUtils.AccountType.Guest);
			AuthenticateUtils.SaveCredentials(accountType, credentials);
			AuthenticateUtils.SaveClientData(AuthenticateUtils.PushCredentialsToClientData(_clientData, credentials));
			AppModel.Settings.GameServer.Update(base.Response.Dto);
			GameServerSettings gameServer = AppModel.Settings.GameServer;
			Log.DebugFormat("Authenticate ok: [socialId={0}] [clusterId={1}]", gameServer.Credentials.UserSocialId, gameServer.Cluster.Id);
			AppModel.Settings.FakeUserId = base.Response.Dto.FakeUser;
			// With a fake user no social profile is built; the server's friend ids are kept either
			// way.
			AppModel.Settings.SocialUser = new CommonSocialData
			{
				Data = ((!string.IsNullOrEmpty(base.Response.Dto.FakeUser)) ? null : BuildSocialData()),
				FriendIds = base.Response.Dto.FriendsSocialIds
			};
			AppModel.Errors.SocialData = gameServer.Credentials.UserSocialId;
			AppModel.Errors.UserData = null;
			AppModel.Advertising.SetUserId(gameServer.Credentials.UserSocialId);
			AppModel.Advertising.ReportIsTestServer(base.Response.Dto.UseTestAppsee);
			// Only the V2 manifest is used: its serialized JSON is parsed and then given the
			// device-specific URL suffix.
			AppModel.Settings.Bundles = new BundleSettings
			{
				Manifest = base.Response.Dto.BundleManifestV2.ManifestSerialized.FromJsonStr<Manifest>()
			};
			AppModel.Settings.Bundles.Manifest.UrlSuffix = base.Response.Dto.BundleManifestV2.DeviceSpecificInfo.Suffix;
			AppModel.Settings.UseExposedRequestSign = base.Response.Dto.UseExposedRequestSign;
			if (!AppModel.Settings.UseExposedRequestSign)
			{
				SignatureUtils.GenerateRequestSignature("start", "working");
			}
			// If the request went out without a push token but one is known now, the token is sent
			// in a separate command.
			if (string.IsNullOrEmpty(base.Request.Dto.DeviceToken) && !string.IsNullOrEmpty(AppModel.Settings.Device.PushNotificationsToken))
			{
				new SetDeviceTokenAuthCmd(AppModel.Settings.Device.PushNotificationsToken).Execute();
			}
			StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.Authenticated);
			LoginConnectionStatus.OnOk();
			// An optional update prompt defers the queue callback until the user answers;
			// otherwise the action finishes here.
			if (base.Response.Dto.UpdateTexts != null)
			{
				OnUpdate(base.Response.Dto.UpdateTexts, isMandatory: false);
			}
			else
			{
				_onFinished.NullSafeInvoke(QueueActionStatus.Finish);
			}
		}

		/// <summary>
		/// Facebook id, business ids and email are only filled when logged into Facebook; email
		/// falls back to empty text when account info is missing.
		/// </summary>
		private UserSocialData BuildSocialData()
		{
			UserSocialData userSocialData = new UserSocialData
			{
				SocialId = AppModel.Settings.GameServer.Credentials.UserSocialId,
				Locale = AppModel.Settings.GameServer.Credentials.Locale,
				FullName = AppModel.Social.GetName()
			};
			if (AppModel.Social.Facebook.IsLoggedIn)
			{
				userSocialData.FacebookId = AppModel.Social.Facebook.UserId;
				userSocialData.BusinessIds = AppModel.Social.Facebook.BusinessIds;
				userSocialData.Email = ((AppModel.Social.Facebook.AccountInfo != null) ? AppModel.Social.Facebook.AccountInfo.Email : string.Empty);
			}
			return userSocialData;
		}

		private void OnUpdate(UpdateTexts updateTexts, bool isMandatory)
		{
			// A mandatory update offers one button, Download; an optional one offers two, Continue
			// first and Download second.
			ButtonContext.AlertButtonData[] buttons = new ButtonContext.AlertButtonData[(!isMandatory) ? 2 : 1];
			if (isMandatory)
			{
				buttons[0] = new ButtonContext.AlertButtonData
				{
					ButtonCaption = updateTexts.UpdateButtonText,
					Type = DialogResult.Download
				};
			}
			else
			{
				buttons[0] = new ButtonContext.AlertButtonData
				{
					ButtonCaption = updateTexts.CancelButtonText,
					Type = DialogResult.Continue
				};
				buttons[1] = new ButtonContext.AlertButtonData
				{
					ButtonCaption = updateTexts.UpdateButtonText,
					Type = DialogResult.Download
				};
			}
			StaticEvent.DispatchEnqueue(new GlobalEventAuthCmdError
			{
				Message = new CmdErrorMessage
				{
					ErrorMessageType = ErrorType.Specific,
					MainMessage = updateTexts.NewVersionLabel, 
					Caption = ""
				},
				NativePopup = true,
				ButtonsData = buttons,
				ResultProcessingAction = delegate(DialogResult r)
				{
					// Dismissing or continuing finishes an optional update but asks for a restart
					// after a mandatory one; Download opens the update URL and always asks for a
					// restart.
					switch (r)
					{
						case DialogResult.None:
						case DialogResult.Continue:
							_onFinished.NullSafeInvoke(isMandatory ? QueueActionStatus.ShouldRestart : QueueActionStatus.Finish);
							break;
						case DialogResult.Download:
							AnalyticsManager.OpenUrl(BuildSettings.UpdateUrl);
							Log.Warn("Restart on authenticateCmd");
							_onFinished.NullSafeInvoke(QueueActionStatus.ShouldRestart);
							break;
					}
				}
			});
		}

		/// <summary>
		/// Shows a maintenance popup whose Relogin button restarts the app, and reports the failure
		/// as handled at once without waiting for the user.
		/// </summary>
		private void OnTechWorks(TechWorksTexts techWorks)
		{
			GlobalEventAuthCmdError ev = new GlobalEventAuthCmdError
			{
				Message = new CmdErrorMessage
				{
					ErrorMessageType = ErrorType.Specific,
					MainMessage = techWorks.WindowText
				},
				NativePopup = false,
				Buttons = DialogResult.Relogin,
				TimeoutMs = LoginConnectionStatus.GetTimeout(),
				ResultProcessingAction = delegate
				{
					AppViewModel.Restart();
				}
			};
			StaticEvent.DispatchEnqueue(ev);
			_onFinished.NullSafeInvoke(QueueActionStatus.FailHandeled);
		}

		/// <summary>
		/// Shared failure path for server faults and for exceptions in OnOkImpl: with an exception
		/// the fault is built from it, otherwise from the response.
		/// </summary>
		private void OnAuthenticateFailed(IAuthCmd cmd, Exception ex)
		{
			try
			{
				LoginConnectionStatus.OnError();
				FaultDto data = ((ex != null) ? new FaultDto(ex) : cmd.Response.FaultDto);
				GlobalEventAuthCmdError ev = new GlobalEventAuthCmdError
				{
					Command = cmd,
					Message = AppModel.Errors.GetMessage(data, ErrorSource.Auth),
					Buttons = AppModel.Errors.GetButtons(data, ErrorSource.Auth),
					NativePopup = AppModel.Errors.NeedNativePopup(data, ErrorSource.Auth),
					ResultProcessingAction = delegate(DialogResult r)
					{
						// Any answer restarts the app; the Support choice opens the support form
						// first.
						switch (r)
						{
							case DialogResult.Support:
								AppViewModel.KayakoSupport.OpenSupportForm();
								break;
						}
						AppViewModel.Restart();
					},
					TimeoutMs = LoginConnectionStatus.GetTimeout()
				};
				StaticEvent.DispatchEnqueue(ev);
				_onFinished.NullSafeInvoke(QueueActionStatus.FailHandeled);
			}
			catch (Exception handlingException)
			{
				// If building or dispatching the popup throws, a native message box with both
				// error messages is the last resort.
				Log.Error("Critical error on Authenticate error handling: " + handlingException, handlingException);
				AppViewModel.Dialogs.OpenNativeMessageBox("Login", "Critical error on Authenticate:\r\n" + handlingException.Message + ((ex != null) ? "\r\n" + ex.Message : string.Empty), DialogResult.None);
			}
		}
	}
}
